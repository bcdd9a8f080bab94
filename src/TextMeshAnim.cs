/*
 * Plays a short popup animation on the attached text. For UI text, TextUGUIAnim fades the label in
 * while punching its scale, then raises it and fades it out. While its runUpdate flag is set,
 * Update pins the label to the on-screen position of targetObj. For 3D text,
 * AnimateVertexFadeScale edits the cached mesh vertices and colours directly: it starts a
 * fade-and-scale coroutine for each character, last character first, then hands over to a
 * coroutine that fades and lifts every character. Start and later enables choose a sequence by
 * which text component is present.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using DG.Tweening;
using MovementEffects;

public class TextMeshAnim : MonoBehaviour {

    /// <summary>
    /// OnEnable runs before Start on the first activation, so this flag keeps that first OnEnable
    /// from starting a second animation; Start clears it.
    /// </summary>
    private bool firstSpawn = true;
    public AnimationCurve curve;

    private Transform trans;
    private TextMeshPro tmp;
    private TextMeshProUGUI tmpUGUI;

    private Matrix4x4 matrix;
    /// <summary>
    /// Working copy of the mesh vertices shared by the vertex coroutines, which edit it and upload
    /// it back to tmp.mesh.
    /// </summary>
    private Vector3[] vertices;

    [HideInInspector]
    public Transform targetObj;
    [HideInInspector]
    public Vector2 randPos;
    /// <summary>
    /// Set for about the first second of TextUGUIAnim and gates the target tracking in Update.
    /// </summary>
    bool runUpdate = false;

    void Awake()
    {
        trans = transform;
        tmp = GetComponent<TextMeshPro>();
        tmpUGUI = GetComponent<TextMeshProUGUI>();
    }

	void Start () {
        if (tmp != null)
        {
            StartCoroutine(AnimateVertexFadeScale());
        }
        else if (tmpUGUI != null)
        {
            Timing.RunCoroutine(TextUGUIAnim());
        }
        firstSpawn = false;
    }

    void OnEnable()
    {
        if (!firstSpawn)
        {
            if (tmp != null)
            {
                StartCoroutine(AnimateVertexFadeScale());
            }
            else if (tmpUGUI != null)
            {
                Timing.RunCoroutine(TextUGUIAnim());
            }
        }
    }

    void Update()
    {
        if (targetObj != null && runUpdate)
        {
            Vector3 viewportPos = Camera.main.WorldToViewportPoint(targetObj.position);
            // Clamping keeps the label on screen when the target leaves the view, and the depth is
            // dropped.
            Vector3 clampedPos = new Vector3(Mathf.Clamp(viewportPos.x, 0, 1), Mathf.Clamp(viewportPos.y, 0, 1), 0);
            float localX = clampedPos.x - 0.5f;
            float localY = clampedPos.y - 0.5f;
            // Maps the 0..1 viewport range to offsets from the anchor spanning 1280 by 720, raised
            // by 50; a target at viewport (0.75, 0.5) with zero randPos gives (320, 50).
            tmpUGUI.rectTransform.anchoredPosition = new Vector2(localX * 1280 + randPos.x, localY * 720 + 50 + randPos.y);
        }        
    }

    void UpdateFadeInText(float newVal)
    {
        tmpUGUI.color = new Color(tmpUGUI.color.r, tmpUGUI.color.g, tmpUGUI.color.b, newVal);
    }

    void UpdateFadeOutText(float newVal)
    {
        tmpUGUI.color = new Color(tmpUGUI.color.r, tmpUGUI.color.g, tmpUGUI.color.b, newVal);
    }

    #region Text3D anim
    /// <summary>
    /// Animate the position of the vertices of the sub objects.
    /// </summary>
    IEnumerator AnimateVertexPosition()
    {
        // textInfo is filled only once the text mesh has been generated, so this waits until there
        // is at least one character.
        while (tmp.textInfo.characterCount <= 0)
            yield return null;

        vertices = tmp.mesh.vertices;
        int characterCount = tmp.textInfo.characterCount;

        // This adds 0.1 units each frame on top of the previous frame's offset, so the characters
        // keep climbing.
        Vector3 offset = new Vector3(0, 0.0001f * 1000, 0);

        while (true)
        {
            for (int i = 0; i < characterCount; i += 1)
            {
                int vertexIndex = tmp.textInfo.characterInfo[i].vertexIndex;

                vertices[vertexIndex + 0] += offset;
                vertices[vertexIndex + 1] += offset;
                vertices[vertexIndex + 2] += offset;
                vertices[vertexIndex + 3] += offset;
            }

            // Upload the changed vertex data to the Mesh.
            tmp.mesh.vertices = vertices;
            yield return null;
        }
    }

    /// <summary>
    /// Method to animate vertex colors of a TMP Text object.
    /// </summary>
    IEnumerator AnimateVertexFadeScale()
    {
        while (tmp.textInfo.characterCount <= 0)
            yield return null;

        vertices = tmp.mesh.vertices;
        int characterCount = tmp.textInfo.characterCount;
        Color32 c0 = tmp.color;
        float delay = 0.1f;
        // Goes from the last character back to the first, 0.1 s apart; with 5 characters the first
        // one starts after 0.4 s and the fade-out pass begins about 0.5 s later.
        for (int i = characterCount - 1; i >= 0; i--)
        {
            StartCoroutine(RunVerticesFadeInScale(i, c0));
            yield return new WaitForSeconds(delay);
        }

        yield return new WaitForSeconds(0.5f);
        StopAllCoroutines();
        StartCoroutine(RunVerticesFadeOutMove());
    }

    IEnumerator RunVerticesFadeInScale(int charIndex, Color32 c0)
    {
        float scale = 0.7f;
        Vector3[] origin = (Vector3[])vertices.Clone();
        Color32[] newVertexColors = tmp.textInfo.meshInfo[0].colors32;
        byte alphaValue = 0;

        while (true)
        {
            int vertexIndex = tmp.textInfo.characterInfo[charIndex].vertexIndex;

            // Scales x and y about the mesh's local origin, applied to the character's vertices as
            // they were when its coroutine started.
            matrix = Matrix4x4.Scale(new Vector3(scale, scale, 1));

            vertices[vertexIndex + 0] = matrix.MultiplyPoint3x4(origin[vertexIndex + 0]);
            vertices[vertexIndex + 1] = matrix.MultiplyPoint3x4(origin[vertexIndex + 1]);
            vertices[vertexIndex + 2] = matrix.MultiplyPoint3x4(origin[vertexIndex + 2]);
            vertices[vertexIndex + 3] = matrix.MultiplyPoint3x4(origin[vertexIndex + 3]);

            tmp.mesh.vertices = vertices;

            // Eases the factor 20% of the way to 1 each frame: 0.7, 0.76, 0.808 and so on.
            scale = Mathf.Lerp(scale, 1f, 0.2f);
            // With the next line, alpha rises by 24 per frame and snaps to 255: it reaches 240
            // after ten frames, then 255 on the eleventh and stays there.
            if (alphaValue < 243)
            {
                alphaValue += 12;
            }
            alphaValue = (byte)((alphaValue >= 243) ? 255 : alphaValue + 12);

            // Spaces are scaled but keep their colour, and the frame still yields before looping.
            if (tmp.textInfo.characterInfo[charIndex].character == ' ')
            {
                yield return null;
                continue;
            }

            // The colour is always white with the computed alpha, overwriting the c0 passed in.
            c0 = new Color32(255, 255, 255, alphaValue);
            newVertexColors[vertexIndex + 0] = c0;
            newVertexColors[vertexIndex + 1] = c0;
            newVertexColors[vertexIndex + 2] = c0;
            newVertexColors[vertexIndex + 3] = c0;

            tmp.mesh.colors32 = newVertexColors;

            yield return null;
        }
    }

    IEnumerator RunVerticesFadeOutMove()
    {
        Color32[] newVertexColors = tmp.textInfo.meshInfo[0].colors32;
        byte alphaValue = 255;
        Vector3 offset = new Vector3(0, 0.05f, 0);
        Color32 c1 = new Color32(255, 255, 255, 255);

        while (true)
        {
            for (int i = 0; i < tmp.textInfo.characterCount; i++)
            {
                int vertexIndex = tmp.textInfo.characterInfo[i].vertexIndex;

                // One alpha is shared by all characters and drops by 8 for every character
                // visited, spaces included, so later characters are more transparent; with 4
                // characters the first frame gives 247, 239, 231, 223, and after 32 decrements it
                // stays at 0.
                alphaValue = (alphaValue < 8) ? (byte)0 : (byte)(alphaValue - 8);

                if (tmp.textInfo.characterInfo[i].character == ' ')
                {
                    continue;
                }

                c1 = new Color32(255, 255, 255, alphaValue);
                newVertexColors[vertexIndex + 0] = c1;
                newVertexColors[vertexIndex + 1] = c1;
                newVertexColors[vertexIndex + 2] = c1;
                newVertexColors[vertexIndex + 3] = c1;

                tmp.mesh.colors32 = newVertexColors;

                vertices[vertexIndex + 0] += offset;
                vertices[vertexIndex + 1] += offset;
                vertices[vertexIndex + 2] += offset;
                vertices[vertexIndex + 3] += offset;
            }

            tmp.mesh.vertices = vertices;
            yield return null;
        }
    }

    IEnumerator AnimateVertexColors()
    {
        while (tmp.textInfo.characterCount <= 0)
            yield return null;


        int currentCharacter = 0;

        // Get the vertex colors of the mesh used by the text.
        Color32[] newVertexColors = tmp.textInfo.meshInfo[0].colors32;
        Color32 c0 = tmp.color;
        int characterCount = tmp.textInfo.characterCount;


        while (true)
        {
            // The index is incremented before use, so the cycle starts at 1; each wrap to 0 picks
            // a new random colour that spreads one character every 0.05 s.
            currentCharacter = (currentCharacter + 1) % characterCount;

            int vertexIndex = tmp.textInfo.characterInfo[currentCharacter].vertexIndex;

            if (tmp.textInfo.characterInfo[currentCharacter].character == ' ')
            {
                continue;
            }

            // Get the new vertex color for this character.
            if (currentCharacter == 0)
                c0 = new Color32((byte)Random.Range(0, 255), (byte)Random.Range(0, 255), (byte)Random.Range(0, 255), 255);

            newVertexColors[vertexIndex + 0] = c0;
            newVertexColors[vertexIndex + 1] = c0;
            newVertexColors[vertexIndex + 2] = c0;
            newVertexColors[vertexIndex + 3] = c0;

            tmp.mesh.colors32 = newVertexColors;

            yield return new WaitForSeconds(0.05f);
        }
    }
    #endregion

    IEnumerator<float> TextUGUIAnim()
    {
        runUpdate = true;
        // Starts from full transparency so each run fades in from zero whatever alpha the last run
        // left.
        tmpUGUI.color = new Color(tmpUGUI.color.r, tmpUGUI.color.g, tmpUGUI.color.b, 0f);
        // The punch and the fade-in run in parallel, and the 0.75 s punch outlasts the 0.5 s wait.
        trans.DOPunchScale(new Vector3(1.5f, 1.5f, 0f), 0.75f);
        DOTween.ToAlpha(() => tmpUGUI.color, x => tmpUGUI.color = x, 1f, 0.5f);
        yield return Timing.WaitForSeconds(0.5f);

        // Moves 100 world units up; while runUpdate is still true, Update also rewrites
        // anchoredPosition each frame.
        trans.DOMove(new Vector3(trans.position.x, trans.position.y + 100f, trans.position.z), 1f);
        DOTween.ToAlpha(() => tmpUGUI.color, x => tmpUGUI.color = x, 0f, 1f);


        yield return Timing.WaitForSeconds(0.5f);

        // Tracking ends halfway through the one-second rise and fade-out, which the tweens then
        // finish on their own.
        runUpdate = false;
    }
}
