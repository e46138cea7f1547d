using System;
using UnityEngine;

/// <summary>
/// A message box on its own GameObject, with labels for its title, text and buttons. OnComplete gets
/// true from the accept button and false from the cancel button, then the dialog closes.
/// </summary>
public class Dialog : MonoBehaviour
{
    public event Action<bool> OnComplete = delegate { };

    public static Dialog Create(string title, string text)
    {
        return Create(title, text, "OK", string.Empty);
    }

    public static Dialog Create(string title, string text, string accept, string cancel)
    {
        GameObject dialogObject = new GameObject("Dialog");
        addLabel(dialogObject, "Title", title);
        addLabel(dialogObject, "Text", text);
        addLabel(dialogObject, "Accept", accept);
        if (!string.IsNullOrEmpty(cancel))
        {
            addLabel(dialogObject, "Cancel", cancel);
        }
        Debug.Log("Dialog: " + title + " / " + text);
        return dialogObject.AddComponent<Dialog>();
    }

    private static void addLabel(GameObject dialogObject, string name, string text)
    {
        GameObject labelObject = new GameObject(name);
        labelObject.transform.parent = dialogObject.transform;
        labelObject.AddComponent<UILabel>().text = text;
    }

    public void OnAccept()
    {
        close(true);
    }

    public void OnCancel()
    {
        close(false);
    }

    private void close(bool accepted)
    {
        OnComplete(accepted);
        Destroy(gameObject);
    }
}
