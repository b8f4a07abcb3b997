using UnityEngine;

/// <summary>
/// The persistent modal dialog. Callers hide it themselves, from a button or when done.
/// </summary>
public class PopupManager : MonoBehaviour
{
    public static PopupManager Instance { get; private set; }

    public ModalDialog Dialog;

    void Awake()
    {
        Instance = this;
    }

    public void Show(string title, string text, ModalDialog.ButtonConfig button1, ModalDialog.ButtonConfig button2 = null)
    {
        Dialog.Show(title, text, button1, button2);
    }

    public void Hide()
    {
        Dialog.gameObject.SetActive(false);
    }
}
