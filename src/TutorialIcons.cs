/*
 * Tutorial icon kinds, with Tabs as the default value 0.
 */
using UnityEngine;

public enum TutorialIcons
{
    Tabs,
    Injury,
    Investigation,
    Assault
}
