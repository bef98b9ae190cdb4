/*
 * Links a level button to its circle image and to its mask, whose height Look reports.
 */
using UnityEngine;
using UnityEngine.UI;

public class lvl_btn : MonoBehaviour {
    public Image circle_obj;
    public RectTransform mask_trf;
}
