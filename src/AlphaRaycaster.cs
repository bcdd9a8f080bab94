/*
 * Raycaster that AlphaCheck adds to the canvas: UI hits on graphics that carry an AlphaCheck are
 * meant to ignore their transparent pixels. SelectiveMode limits that test to those graphics (the
 * others are hit as by the plain GraphicRaycaster). Pointer raycasts are not simulated here, so
 * only the setting is kept.
 */
using UnityEngine.UI;

public class AlphaRaycaster : GraphicRaycaster
{
    public bool SelectiveMode = false;
}
