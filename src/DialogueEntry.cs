/*
 * Holds one topic's candidate dialogue lines, loaded lazily from every .xml file in a dialogue
 * subdirectory for either the trans folder or a named language. ReadDialogueFilesInSubdirectory
 * chooses the directory and passes each file to ReadDialogueFile, which appends the inner text of
 * every ln element in document order. A missing directory, a missing file, a parse error or a
 * missing root element is logged, and that source is then skipped rather than thrown.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using UnityEngine;

public class DialogueEntry
{
    public DialogueTopic Topic;
    public string SubdirectoryToFindLines;
    public List<string> PossibleDialogueStrings = new List<string>();

    public void ReadDialogueFilesInSubdirectory( String Subdirectory, String LanguageName, bool Trans )
    {
        // Once any line is loaded the entry is not read again; a directory that yields no lines is
        // scanned again on every call.
        if ( PossibleDialogueStrings.Count > 0 )
            return;

        String dir;
        // For example, Subdirectory "ImprisonedNPC" with language "en" gives CurrentDirectory +
        // "Language/en/Dialogue/ImprisonedNPC/".
        if ( Trans )
            dir = Configuration.CurrentDirectory + "Language/trans/Dialogue/" + Subdirectory + "/";
        else
            dir = Configuration.CurrentDirectory + "Language/" + LanguageName + "/Dialogue/" + Subdirectory + "/";

        if ( !Directory.Exists( dir ) )
        {
            Debug.Log("DialogueSubDirectoryNotFound:" + dir);
        }
        else if ( Directory.Exists( dir ) )
        {
            String[] files = Directory.GetFiles( dir, "*.xml" );
            for ( int i = 0; i < files.Length; i++ )
                ReadDialogueFile( files[i] );
        }
        else
            ZenmevelDebugging.TellTheDeveloper( "Missing directory: " + dir );
    }
    public void ReadDialogueFile( String FileFullPath )
    {
        if ( !File.Exists( FileFullPath ) )
        {
            Debug.Log( "DialogueFileNotFound:" + FileFullPath );
            return;
        }

        XmlDocument doc = null;
        XmlElement rootElement = null;
        try
        {
            doc = new XmlDocument();
            // A null resolver keeps the loader from resolving external references such as DTDs.
            doc.XmlResolver = null;
            doc.Load( FileFullPath );
            rootElement = doc.DocumentElement;
        }
        catch ( Exception ex )
        {
            Debug.Log( "ErrorReadingDialogueFile:" + FileFullPath + "\n" + ex.ToString() );
            return; //we failed to read this file
        }

        if ( rootElement == null )
        {
            Debug.Log( "DialogueFileMissingRootElement:" + FileFullPath );
            return;
        }

        // GetElementsByTagName finds ln elements at any depth below the root, not only its direct
        // children.
        XmlNodeList childNodes = rootElement.GetElementsByTagName( "ln" );
        XmlNode childNode;
        for ( int i = 0; i < childNodes.Count; i++ )
        {
            childNode = childNodes[ i ];
            this.PossibleDialogueStrings.Add( childNode.InnerText );
        }
    }
}
