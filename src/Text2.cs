/*
 * Blanks the referenced UI Text's string whenever this component is disabled.
 */
using UnityEngine;
using UnityEngine.UI;

public class Text2 : MonoBehaviour
{
    [SerializeField]
    private UnityEngine.UI.Text text;

    void OnDisable()
    {
        text.text = "";
    }

}
