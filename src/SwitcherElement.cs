using UnityEngine;

/// <summary>
/// One tab of a group: the tabs are the siblings under one parent, one of them active.
/// </summary>
public class SwitcherElement : MonoBehaviour
{
    public bool isActive;

    void Awake()
    {
        Init();
    }

    public virtual void Init()
    {
    }

    public virtual void OnClick()
    {
        foreach (Transform sibling in transform.parent)
        {
            SwitcherElement element = sibling.GetComponent<SwitcherElement>();
            if (element != null)
            {
                element.SetActive(element == this);
            }
        }
    }

    public virtual void SetActive(bool active)
    {
        isActive = active;
    }
}
