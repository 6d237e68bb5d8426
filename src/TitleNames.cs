/*
 * Lists name entries by cloning a hidden template row once per entry under this object, and clears
 * them by destroying only active children, so the inactive template survives.
 */
using UnityEngine;
using UnityEngine.UI;

public class TitleNames : MonoBehaviour
{
    public NamePostView NameListTemplate;

    private void Awake()
    {
        if (NameListTemplate == null)
        {
            NameListTemplate = GetComponentInChildren<NamePostView>();
        }

        // Hidden so the template itself never shows and Clear skips it.
        NameListTemplate.gameObject.SetActive(false);
    }

    public void Set(NamePostData[] rawData)
    {
        foreach (var raw in rawData)
        {
            var nameInstance = Instantiate(NameListTemplate.gameObject).GetComponent<NamePostView>();
            nameInstance.Set(raw);
            nameInstance.gameObject.SetActive(true);
            // Passing false for worldPositionStays keeps the template's local layout under this
            // parent.
            nameInstance.transform.SetParent(this.transform, false);
        }
    }

    public void Clear()
    {
        foreach (Transform child in transform)
        {
            if (child.gameObject.activeSelf)
            {
                // Destroy is deferred to the end of the frame, so the loop over the children isn't
                // disturbed.
                Destroy(child.gameObject);
            }
        }
    }

}
