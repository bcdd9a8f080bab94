/*
 * Shows pooled floating TextMeshPro labels near cars. AddText skips cars whose body is not visible
 * to the main camera, then maps the car's viewport position into a 1280 by 720 space centred on
 * zero and adds random jitter. Whole numbers of 300 or more are drawn larger, and labels on cars
 * beyond defaultDistance shrink. TextMeshAnim gets the target and jitter, and every label returns
 * to the pool after 2.5 seconds. Start caches the transform and camera, so it must run before
 * AddText.
 */
using System;
using TMPro;
using UnityEngine;
using PathologicalGames;

public class SGHUDTextManager : ManualSingletonMono<SGHUDTextManager>
{

    /// <summary>
    /// Distance from the camera plane beyond which labels are scaled down.
    /// </summary>
    const float defaultDistance = 12f;

    Transform ts;
    Camera cam;

    public GameObject TextPrefab;

    private void Start()
    {
        ts = transform;
        cam = Camera.main;
    }

    public void AddText(string text, Transform trans)
    {
        AddText(text, trans, Color.white);
        
    }

    public void AddText(string text, Transform trans,Color color)
    {
        // Requires the root of trans to carry CarProperties; labels for cars not visible from the
        // main camera are skipped.
        if (trans.root != null && trans.root.GetComponent<CarProperties>().refBody.IsVisibleFrom(Camera.main) == false) return; 
        TextMeshProUGUI item = PathologicalGames.PoolManager.Pools["HUDTextManager"].Spawn(TextPrefab).GetComponent<TextMeshProUGUI>();
        item.transform.SetParent(ts);

        item.text = text;
        item.color = new Color(color.r, color.g, color.b, item.color.a);

        int number = 0;
        // Only texts that parse as whole numbers are sized by value: 300 and up gives 1.25, others
        // 1.
        bool isNumber = int.TryParse(text, out number);
        if (isNumber == false)
        {
            item.transform.localScale = Vector3.one;
        }
        else if (number >= 300)
        {
            item.transform.localScale = new Vector3(1.25f, 1.25f, 1f);
        }
        else
        {
            item.transform.localScale = new Vector3(1f, 1f, 1f);
        }


        Vector3 screenPos = Camera.main.WorldToViewportPoint(trans.position);

        // Viewport values are clamped to 0..1 and centred. Example: a car at viewport (0.75, 0.5)
        // lands at x 320, y 50, plus jitter.
        Vector3 clampedPos = new Vector3(Mathf.Clamp(screenPos.x, 0, 1), Mathf.Clamp(screenPos.y, 0, 1), 0);
        float xPos = clampedPos.x - 0.5f;
        float yPos = clampedPos.y - 0.5f;

        // The integer Random.Range excludes its upper bound, so jitter is -50..49 horizontally and
        // 0..99 upward.
        Vector2 randPos = new Vector2(UnityEngine.Random.Range(-50, 50), UnityEngine.Random.Range(0, 100));
        item.rectTransform.anchoredPosition = new Vector2((xPos * 1280) + randPos.x, (yPos * 720) + 50 + randPos.y);

        Plane p = new Plane(this.cam.transform.forward, this.cam.transform.position);
        var distance = p.GetDistanceToPoint(trans.position);
        // Example: distance 24 gives mag 2, so scale 1 becomes 1 / 2 × 1.5 = 0.75. The jitter is
        // then added a second time.
        if (distance > defaultDistance)
        {
            
            var mag = distance / defaultDistance;
            item.transform.localScale = new Vector3(item.transform.localScale.x / mag * 1.5f, item.transform.localScale.y / mag * 1.5f, 0f);

            item.rectTransform.anchoredPosition = new Vector2(item.rectTransform.anchoredPosition.x + randPos.x, item.rectTransform.anchoredPosition.y + randPos.y);
        }
        TextMeshAnim txm = item.GetComponent<TextMeshAnim>();
        txm.targetObj = trans;
        txm.randPos = randPos;

        // Every label returns to the pool 2.5 seconds after it is shown.
        PathologicalGames.PoolManager.Pools["HUDTextManager"].Despawn(item.transform, 2.5f);
    }
}
