/*
 * Opens the mission selection screen for the chosen chapter.
 */
using UnityEngine;
using System.Collections;

public class SelectChapterScreen : UiScreen {

    public void StartChapter(string chapter)
    {
        // Push the screen with the navManager.  
        // Arguments take the form of a string-indexed Hashtable. 
        var hashTable = new Hashtable ();
        // The chapter string goes through unchanged under the "chapter" key.
        hashTable.Add("chapter" , chapter);
        this.navManager.PushScreen("SelectMission", hashTable);
    }
}
