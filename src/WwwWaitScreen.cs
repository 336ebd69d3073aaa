/*
 * Wait screen that polls a WWW request once per frame. When the request finishes, it shows the
 * error or passes the screen to the success delegate given in the arguments. Start puts its
 * polling routine into the arguments before the base Start reads them.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class WwwWaitScreen : UiWaitScreen
{
    public WWW www;

    public delegate void SuccessDelegate(WwwWaitScreen screen);
    
    public IEnumerator WwwWaitRoutine(UiWaitScreen screen)
    {
        for (;;)
        {
            if (IsCancelled)
            {
                // Cancelling ends the wait without showing a result or calling the delegate.
                yield break;
            }
            if (www.isDone)
            {
                break;
            }
            yield return null;
        }

        if (www.error != null)
        {
            label.text = www.error;
        }
        else
        {
            SuccessDelegate d = (SuccessDelegate)Args["successDelegate"];
            try
            {
                d(this);
            }
            catch (System.Exception ex)
            {
                // An exception from the delegate is shown in the label instead of being
                // propagated.
                label.text = ex.Message;
            }
        }
    }

    public new void Start()
    {
        www = Args["www"] as WWW;
        Args["WaitRoutine"] = new WaitCoroutine(WwwWaitRoutine);
        base.Start();
    }
    
    public static Hashtable PrepareArgs(string header, string label, WWW www, SuccessDelegate d)
    {
        return new Hashtable
        {
            { "headerText", header },
            { "labelText", label },
            { "www", www },
            { "successDelegate", d }
        };
    }
}
