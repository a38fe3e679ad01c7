/*
 * Three text quest options, A to C, numbered 0 to 2.
 */
using UnityEngine;

public enum TextQuestOptions
{
    A,
    B,
    C
}
