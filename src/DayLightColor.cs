/*
 * Each frame sets the target graphic's color to the source graphic's color times a base color,
 * which Awake takes from the target unless SetColor replaces it.
 */
using UnityEngine;
using UnityEngine.UI;

public class DayLightColor : MonoBehaviour
{
    [SerializeField] private Graphic DayLight;
    [SerializeField] private Graphic Target;

    private Color color;


    public void SetColor(Color color)
    {
        this.color = color;
    }

    public void SetSource(Graphic source)
    {
        DayLight = source;
    }

    private void Reset()
    {
        Target = GetComponent<Graphic>();
    }

    private void Awake()
    {
        color = Target.color;
    }

    private void Update()
    {
        Target.color = DayLight.color * color;
    }
}
