/*
 * Shows a message box by setting its text and pushing itself as the current input mode.
 */
using UnityEngine.UI;

public class MsgBoxScript : QualeniaInputMode {

    public Text text;

    public void Show(string msg) {
        text.text = msg;
        PushInputMode();
    }

}
