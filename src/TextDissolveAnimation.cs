using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

/// <summary>
/// Breaks a text apart by giving each glyph its own position, velocity and spin, started column by
/// column from one side.
/// </summary>
public class TextDissolveAnimation : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI Text;
    [SerializeField] private float Speed = 5.0f;
    [SerializeField] private float Acceleration = 2.0f;
    [SerializeField] private float ExitDuration = 2.0f;

    private List<Vector3> startVertices;
    private List<Vector3> finalVertices;
    private List<List<int>> vertexStartIndices;
    private List<List<Vector3>> positions;
    private List<List<Vector3>> velocities;
    private List<List<Vector3>> accelerations;
    private List<List<Vector3>> rotations;
    private List<List<Vector3>> aVelocities;

    private int maxCharsInLine;

    private bool updatingMesh;

    public IEnumerator PlayAnimation(Vector2 direction, float directionRandomness, Vector3 rotationRandomness)
    {
        if (Text.text.Length == 0)
        {
            yield break;
        }

        // Wait for the rest of the letter to animate
        yield return null;

        // Vertex positions are read from the mesh straight after this rebuild and become the rest
        // pose.
        this.Text.ForceMeshUpdate();

        InitializeData();

        this.updatingMesh = true;

        var speed = this.Speed;

        // Negative x starts with the first column of every line, positive x with the last, so
        // letters leave from the side they move toward.
        if (direction.x < 0)
        {
            for (var i = 0; i < maxCharsInLine; i++)
            {
                StartMovement(i, direction, directionRandomness, rotationRandomness);
                // Each column waits 1/speed seconds and speed then grows; with Speed 5 and
                // Acceleration 2 the first wait is 0.2 s and speed becomes 5.4.
                var wait = 1.0f / speed;
                yield return new WaitForSeconds(wait);
                speed += Acceleration * wait;
            }
        }
        else
        {
            for (var i = maxCharsInLine - 1; i >= 0; i--)
            {
                StartMovement(i, direction, directionRandomness, rotationRandomness);
                var wait = 1.0f / speed;
                yield return new WaitForSeconds(wait);
                speed += Acceleration * wait;
            }
        }
        
        // Mesh updates keep running for ExitDuration after the last column starts so the glyphs
        // finish flying.
        yield return new WaitForSeconds(ExitDuration);
        this.updatingMesh = false;
    }

    /// <summary>
    /// Only lines that have a glyph at this column get one; shorter lines are skipped.
    /// </summary>
    private void StartMovement(int charIndex, Vector2 direction, float directionRandomness, Vector3 rotationRandomness)
    {
        // Loop through all the lines to init the char index we're concerned with
        for (var j = 0; j < this.accelerations.Count; j++)
        {
            // Random the direction a bit, but not in full angle range
            if (this.accelerations[j].Count > charIndex)
            {
                this.accelerations[j][charIndex] = direction + Random.insideUnitCircle * directionRandomness;
                // Random.Range with ints excludes the upper bound, so this factor is only ever -1
                // or 0.
                this.aVelocities[j][charIndex] = Random.Range(-1, 1) * rotationRandomness;
            }
        }
    }

    /// <summary>
    /// Captures the mesh vertices and turns each visible glyph into a quad centered on its own
    /// origin plus a position, so it can spin about its center.
    /// </summary>
    private void InitializeData()
    {
        this.startVertices = new List<Vector3>(this.Text.mesh.vertices);
        this.finalVertices = new List<Vector3>(startVertices);
        // Limited to the lineInfo array length, which can be longer or shorter than lineCount.
        var lineCount = Mathf.Min(this.Text.textInfo.lineCount, this.Text.textInfo.lineInfo.Length);
        maxCharsInLine = 0;

        this.vertexStartIndices = new List<List<int>>(lineCount);
        this.positions = new List<List<Vector3>>(lineCount);
        this.velocities = new List<List<Vector3>>(lineCount);
        this.accelerations = new List<List<Vector3>>(lineCount);
        this.rotations = new List<List<Vector3>>(lineCount);
        this.aVelocities = new List<List<Vector3>>(lineCount);

        // Loop though all the lines
        for (var lineNumber = 0; lineNumber < lineCount; lineNumber++)
        {
            // Get the starting vertex index of the line and the number of characters on that line
            var characterCount = Text.textInfo.lineInfo[lineNumber].characterCount;
            var visibleCharacterCount = Text.textInfo.lineInfo[lineNumber].visibleCharacterCount;

            // Create the lists with their capacity set up
            this.vertexStartIndices.Add(new List<int>(visibleCharacterCount));
            this.positions.Add(new List<Vector3>(visibleCharacterCount));
            this.velocities.Add(new List<Vector3>(visibleCharacterCount));
            this.accelerations.Add(new List<Vector3>(visibleCharacterCount));
            this.rotations.Add(new List<Vector3>(visibleCharacterCount));
            this.aVelocities.Add(new List<Vector3>(visibleCharacterCount));

            // Avoid empty lines; they keep their empty lists so line indices stay aligned with
            // later lines.
            if (characterCount == 0 || visibleCharacterCount == 0)
            {
                continue;
            }

            // Remember the max number of chars on a line
            this.maxCharsInLine = Mathf.Max(this.maxCharsInLine, visibleCharacterCount);

            // Get the index of the first character
            var charIndex = Text.textInfo.lineInfo[lineNumber].firstCharacterIndex;

            // Loop though each character in the line
            for (var charCounter = 0; charCounter < characterCount; charCounter++)
            {
                var tmpCharInfo = Text.textInfo.characterInfo[charIndex];

                // Skip characters that are not visible (fe. the white space at the end of the line that is just not rendered)
                if (!tmpCharInfo.isVisible)
                {
                    charIndex += 1;
                    continue;
                }

                // Make the center of the 4 vertices a zero point
                var centerOffset = Vector3.zero;
                var vel = Vector3.zero;
                var accel = Vector3.zero;
                var rot = Vector3.zero;
                var aVel = Vector3.zero;

                // Check if this is really reachable
                var vi = tmpCharInfo.vertexIndex;
                // Glyphs whose four vertices would fall outside the captured mesh are left out of
                // every list.
                if(vi + 4 > this.startVertices.Count)
                {
                    continue;
                }

                // Find the mid point of the 4 vertices
                centerOffset += this.startVertices[vi];
                centerOffset += this.startVertices[vi + 1];
                centerOffset += this.startVertices[vi + 2];
                centerOffset += this.startVertices[vi + 3];
                centerOffset /= 4f;

                // Subtract the mid point from the current vertices
                this.startVertices[vi] -= centerOffset;
                this.startVertices[vi + 1] -= centerOffset;
                this.startVertices[vi + 2] -= centerOffset;
                this.startVertices[vi + 3] -= centerOffset;

                // Remember the data
                this.vertexStartIndices[lineNumber].Add(vi);
                this.positions[lineNumber].Add(centerOffset);
                this.velocities[lineNumber].Add(vel);
                this.accelerations[lineNumber].Add(accel);
                this.rotations[lineNumber].Add(rot);
                this.aVelocities[lineNumber].Add(aVel);

                charIndex += 1;
            }
        }
    }

    /// <summary>
    /// Rebuilds every animated glyph each frame from its rest quad, its rotation and its position.
    /// </summary>
    private void Update()
    {
        if (!this.updatingMesh)
        {
            return;
        }

        var dt = Time.deltaTime;

        // Loop through all the lines
        for (var i = 0; i < this.vertexStartIndices.Count; i++)
        {
            var startIndices = this.vertexStartIndices[i];

            // Loop through all the visible characters in the line
            for (var j = 0; j < startIndices.Count; j++)
            {
                // Move the characters
                velocities[i][j] += accelerations[i][j] * dt;
                positions[i][j] += velocities[i][j] * dt;
                rotations[i][j] += aVelocities[i][j] * dt;

                var vi = startIndices[j];

                // Modify the final positions
                this.finalVertices[vi] = Quaternion.Euler(rotations[i][j]) * this.startVertices[vi];
                this.finalVertices[vi] += this.positions[i][j];

                this.finalVertices[vi + 1] = Quaternion.Euler(rotations[i][j]) * this.startVertices[vi + 1];
                this.finalVertices[vi + 1] += this.positions[i][j];

                this.finalVertices[vi + 2] = Quaternion.Euler(rotations[i][j]) * this.startVertices[vi + 2];
                this.finalVertices[vi + 2] += this.positions[i][j];

                this.finalVertices[vi + 3] = Quaternion.Euler(rotations[i][j]) * this.startVertices[vi + 3];
                this.finalVertices[vi + 3] += this.positions[i][j];
            }
        }

        // Update the last values
        this.finalVertices.CopyTo(this.Text.textInfo.meshInfo[0].vertices);
        this.Text.UpdateVertexData(TMP_VertexDataUpdateFlags.Vertices);
    }

    /// <summary>
    /// Stopping coroutines here prevents Update from continuing to write the mesh after the object
    /// is re-enabled.
    /// </summary>
    private void OnDisable()
    {
        this.StopAllCoroutines();
        this.updatingMesh = false;
    }


    /// <summary>
    /// Editor context menu entries that replay the effect with fixed test values.
    /// </summary>
    [ContextMenu("Test Right")]
    private void TestRight()
    {
        this.StopAllCoroutines();
        this.StartCoroutine(this.PlayAnimation(new Vector2(200, 60), 45, new Vector3(5, 5, 45)));
    }

    [ContextMenu("Test Left")]
    private void TestLeft()
    {
        this.StopAllCoroutines();
        this.StartCoroutine(this.PlayAnimation(new Vector2(-200, 60), 45, new Vector3(5, 5, 45)));
    }
}
