/*
 * Scales blood drop transforms every frame for four seconds after Initilize, then switches off its
 * animator and itself.
 */
using UnityEngine;

public class BloodDrop : MonoBehaviour {
    [SerializeField] private Animator Animator;
    [SerializeField] private Transform[] Drops;
    private float time;
    private float scaleFactor = 1;

    public void Initilize(float scaleFactor) {
        this.scaleFactor = scaleFactor;

        time = 0;
        this.enabled = true;
        Animator.enabled = true;
    }

    void LateUpdate() {
        for(int i = 0; i < Drops.Length; i++) {
            // The scaling compounds each frame: a factor of 0.9 over 10 frames leaves about 0.35
            // of the size.
            Drops[i].localScale *= scaleFactor;
        }

        time += Time.deltaTime;
        if(time >= 4) {
            Animator.enabled = false;
            this.enabled = false;
        }
    }
}
