/*
 * Fades a footprint's material to transparent over Life seconds and then destroys the object, with
 * alpha falling linearly (0.5 at 5 seconds). Awake takes its own material copy from the renderer,
 * and OnDestroy destroys that copy.
 */
using UnityEngine;

public class FootPrint : MonoBehaviour {
    [SerializeField]
    private MeshRenderer Mesh;

    private const float Life = 10f;

    private Material material;
    private Color color;
    private float time;

    private void Awake() {
        this.material = Mesh.material;
        this.color = this.material.color;
    }

    private void OnEnable() {
        // Restarts the fade whenever the object is enabled again.
        time = 0f;
    }

    private void Update() {
        time += Time.deltaTime;
        if (time > Life) {
            gameObject.SetActive(false);
            Object.Destroy(gameObject);
            return;
        }
        var c = color;
        c.a = Mathf.Lerp(1f, 0f, time / Life);
        material.color = c;
    }

    private void OnDestroy() {
        Object.Destroy(material);
    }
}
