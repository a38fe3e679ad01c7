/*
 * Adds no members; its behaviour comes from BaseWindowSingleton.
 */
using UnityEngine;
using UnityEngine.UI;

public class SimpleWindow : BaseWindowSingleton<SimpleWindow>
{

}
