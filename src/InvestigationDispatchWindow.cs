/*
 * A dispatch window subclass holding gang logo and portrait references; its initialize hook leaves
 * the assignment unused.
 */
using UnityEngine;
using UnityEngine.UI;

public class InvestigationDispatchWindow : DispatchWindowSingletone<InvestigationDispatchWindow>
{
    [SerializeField]
    [Space(20)]
    private GameObject GangInfoRoot;

    [SerializeField]
    private Image GangLogo;
    [SerializeField]
    private Image GangMemberPortrait;

    protected override void OnInitialize(Assignment assignment)
    {
    }
}
