/*
 * Logs each pointer click's event data and click count, then the tap count of every touch on
 * screen, to check double taps.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class DoubleTapTest: MonoBehaviour, IPointerClickHandler
{
    public void OnPointerClick(PointerEventData eventData)
    {
        Debug.Log(eventData);
        Debug.Log(eventData.clickCount);
        foreach (var item in Input.touches)
        {
            Debug.Log("Touch!");
            Debug.Log (item.tapCount);
        }
    }
}
