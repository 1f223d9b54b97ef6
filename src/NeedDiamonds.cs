/*
 * Popup with only the show and hide behaviour inherited from PopupUI.
 */
using UnityEngine;

public class NeedDiamonds : PopupUI {
}
