/*
 * Randomizes a character's look once in Awake. Hair, mustache and beard share one tinted material
 * copy and each is shown with even odds, and a hat is shown with odds of three in four. One mesh
 * variation may be swapped in, then one material variation is put on every renderer in
 * MeshRenderers. Characters that share an Id draw their material from one static pool of indices,
 * which is refilled once it is empty; without an Id each pick is independent.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;

public class CharacterCustomizer : MonoBehaviour
{
    [SerializeField]
    [Tooltip("Unique Id for this character's randomization pool, to use all of the material variations before starting over.")]
    private string Id;
    [SerializeField]
    private Renderer Hair;
    [SerializeField]
    private Renderer Beard;
    [SerializeField]
    private Renderer Mustache;
    [SerializeField]
    [FormerlySerializedAs("Color")]
    private Gradient HairColor;
    [SerializeField]
    private Renderer Hat;
    [SerializeField]
    [Space]
    private Material[] MaterialVariations;
    [SerializeField]
    private Renderer[] MeshRenderers;
    [SerializeField]
    private Mesh[] MeshVariations;

    /// <summary>
    /// Index pools keyed by Id, shared by all instances and kept across characters until
    /// ResetRandomization clears every pool at once.
    /// </summary>
    private static Dictionary<string, List<int>> materialRandomizationDic = new Dictionary<string, List<int>>();

    public static void ResetRandomization()
    {
        materialRandomizationDic.Clear();
    }

    void Awake()
    {
        Material hairRef = null;
        if (Hair != null)
        {
            // Reading material gives this renderer its own copy, so tinting it leaves the shared
            // asset unchanged; that same copy is then assigned to mustache and beard so all facial
            // hair gets one color.
            hairRef = Hair.material;
            hairRef.color = HairColor.Evaluate(Random.value);
            Hair.gameObject.SetActive(Random.value < 0.5f);
            Hair.sharedMaterial = hairRef;
        }

        if (Mustache != null)
        {
            // With no hair renderer, the mustache's copy becomes the shared one, and the beard's
            // copy is used when neither renderer before it exists.
            if (hairRef == null)
            {
                hairRef = Mustache.material;
                hairRef.color = HairColor.Evaluate(Random.value);
            }

            Mustache.gameObject.SetActive(Random.value < 0.5f);
            Mustache.sharedMaterial = hairRef;
        }

        if (Beard != null)
        {
            if (hairRef == null)
            {
                hairRef = Beard.material;
                hairRef.color = HairColor.Evaluate(Random.value);
            }

            Beard.gameObject.SetActive(Random.value < 0.5f);
            Beard.sharedMaterial = hairRef;
        }

        if (Hat != null)
        {
            Hat.gameObject.SetActive(Random.value < 0.75f);
        }

        if (MeshVariations != null && MeshVariations.Length > 0)
        {
            if (MeshRenderers == null || MeshRenderers.Length == 0)
            {
                Debug.LogError("Didn't set any meshese for mesh variations.");
                // Returning here also skips UpdateMaterial, so no material variation is applied to
                // this character.
                return;
            }

            // Only the first entry of MeshRenderers receives the chosen mesh, through its
            // SkinnedMeshRenderer sharedMesh.
            Mesh mesh = MeshVariations[Random.Range(0, MeshVariations.Length)];
            (MeshRenderers[0] as SkinnedMeshRenderer).sharedMesh = mesh;
        }

        UpdateMaterial();
    }

    private void UpdateMaterial()
    {
        if (MaterialVariations == null || MaterialVariations.Length == 0)
        {
            return;
        }

        if (MeshRenderers == null || MeshRenderers.Length == 0)
        {
            Debug.LogError("Didn't set any meshese for material variations.");
            return;
        }

        List<int> idsList = null;
        if (!string.IsNullOrEmpty(Id))
        {
            materialRandomizationDic.TryGetValue(Id, out idsList);
            if (idsList == null)
            {
                idsList = new List<int>();
                materialRandomizationDic[Id] = idsList;
            }

            // A pool that is new or emptied by earlier picks is refilled with every index; with
            // three variations it becomes 0, 1, 2.
            if (idsList.Count == 0)
            {
                for (int x = 0; x < MaterialVariations.Length; x++)
                {
                    idsList.Add(x);
                }
            }
        }

        Material newMaterial = null;
        if (idsList != null)
        {   
            newMaterial = MaterialVariations[idsList.PopRandomItem()];
        }
        else
        {
            // random selection
            newMaterial = MaterialVariations[Random.Range(0, MaterialVariations.Length)];
        }

        // Every listed renderer gets the same picked material, so the whole character varies
        // together.
        for (int i = 0; i < MeshRenderers.Length; i++)
        {
            MeshRenderers[i].material = newMaterial;
        }
    }
}
