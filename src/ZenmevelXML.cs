/*
 * Reads an XML file into its root element and gives XmlElement extension methods that list child
 * elements and read attributes as bool, string, int or enum, falling back to a default when the
 * attribute is missing or cannot be read. Two pieces of static state are shared across calls. One
 * list is reused by every call of ZenmevelGetAllAttributeNames. The other records the attribute
 * names the getters are asked for, but only between StartRememberingRequestedAttributeNames and
 * GetRememberedRequestedAttributeNames, which must be called in that order.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

public static class ZenmevelXML {
    /// <summary>
    /// Every call of ZenmevelGetAllAttributeNames returns this same instance after clearing it, so
    /// a list kept from an earlier call changes to hold the newer element's names.
    /// </summary>
    private static readonly List<string> tempList_ZenmevelGetAllAttributeNames = new List<string>();
    /// <summary>
    /// Filled by each attribute getter while recording is on; the Contains check keeps each name to
    /// one entry however often it is requested.
    /// </summary>
    private static readonly List<string> tempList_StartRememberingRequestedAttributeNames = new List<string>();
    private static bool rememberingRequestedAttributeNames = false;


    /// <summary>
    /// Returns null in three cases, each logged except the first: a null or empty path, any
    /// exception while opening or parsing, or a document with no root element.
    /// </summary>
    public static XmlElement ZenmevelLoadRootElement( string Filepath ) {
        if ( Filepath == null || Filepath == "" ) return null;

        XmlDocument document = null;
        XmlElement rootElement = null;
        try {
            document = new XmlDocument();
            document.XmlResolver = null;
            document.Load( Filepath );
            rootElement = document.DocumentElement;
        } catch (Exception e) {
            Debug.Log( "ZenmevelXML::ZenmevelLoadRootElement(), error opening file " + Filepath + ":" + e.ToString() );
            return null;
        }
        if ( rootElement == null ) {
            Debug.Log( "ZenmevelXML::ZenmevelLoadRootElement(), Missing root xml element in file " + Filepath );
            return null;
        }

        return rootElement;
    }




    /// <summary>
    /// Child nodes that are not elements, such as comments or text nodes, are skipped.
    /// An empty list comes back when nothing matches.
    /// </summary>
    public static List<XmlElement> ZenmevelGetChildrenOfType( this XmlElement Element, string Type ) {
        List<XmlElement> returnList = new List<XmlElement>();
		// Without this check a null ChildNodes would make the foreach throw; here it gives an
		// empty list instead.
		if ( Element.ChildNodes == null )
			return returnList;
		foreach ( XmlNode childNode in Element.ChildNodes ) {
			XmlElement childElement = childNode as XmlElement;
			if ( childElement != null && childElement.Name == Type )
				returnList.Add( childElement );
		}
		return returnList;
    }


    public static List<XmlElement> ZenmevelGetChildren( this XmlElement Element ) {
        List<XmlElement> returnList = new List<XmlElement>();
		// As above, comments and text nodes among the children are skipped.
		foreach ( XmlNode childNode in Element.ChildNodes ) {
			XmlElement childElement = childNode as XmlElement;
			if ( childElement != null )
				returnList.Add( childElement );
		}
		return returnList;
    }





    public static bool ZenmevelGetAttributeAsBool( this XmlElement Element, string AttributeName ) {
		return ZenmevelGetAttributeAsBool( Element, AttributeName, false );
    }
    /// <summary>
    /// Only the exact lowercase text "true" or "false" is recognised. "True", "1" or an empty value
    /// all give DefaultValue.
    /// </summary>
    public static bool ZenmevelGetAttributeAsBool( this XmlElement Element, string AttributeName, bool DefaultValue ) {
        if ( rememberingRequestedAttributeNames && 
            !tempList_StartRememberingRequestedAttributeNames.Contains( AttributeName ) )
            tempList_StartRememberingRequestedAttributeNames.Add( AttributeName );

        if ( Element.HasAttribute( AttributeName ) ) {
			if ( Element.GetAttribute( AttributeName ) == "false" )
				return false;
			else if ( Element.GetAttribute( AttributeName ) == "true" )
				return true;
		}
		return DefaultValue;
	}

    /// <summary>
    /// A missing attribute and an attribute present with an empty value both come back as "".
    /// </summary>
    public static string ZenmevelGetAttributeAsString( this XmlElement Element, string AttributeName ) {
		return ZenmevelGetAttributeAsString( Element, AttributeName, "" );
    }
    public static string ZenmevelGetAttributeAsString( this XmlElement Element, string AttributeName, string DefaultValue ) {
        if ( rememberingRequestedAttributeNames && 
            !tempList_StartRememberingRequestedAttributeNames.Contains( AttributeName ) )
            tempList_StartRememberingRequestedAttributeNames.Add( AttributeName );

        if ( Element.HasAttribute( AttributeName ) ) {
			return Element.GetAttribute( AttributeName );
		}
		return DefaultValue;
	}

    public static int ZenmevelGetAttributeAsInt( this XmlElement Element, string AttributeName ) {
		return ZenmevelGetAttributeAsInt( Element, AttributeName, 0 );
    }
    /// <summary>
    /// Text TryParse rejects, such as "12.5", "abc" or a number beyond the int range, gives
    /// DefaultValue rather than throwing.
    /// </summary>
    public static int ZenmevelGetAttributeAsInt( this XmlElement Element, string AttributeName, int DefaultValue ) {
        if ( rememberingRequestedAttributeNames && 
            !tempList_StartRememberingRequestedAttributeNames.Contains( AttributeName ) )
            tempList_StartRememberingRequestedAttributeNames.Add( AttributeName );

        if ( Element.HasAttribute( AttributeName ) ) {
			int result;
			if ( int.TryParse( Element.GetAttribute( AttributeName ), out result ) )
				return result;
		}
		return DefaultValue;
	}

    public static T ZenmevelGetAttributeAsEnum<T>( this XmlElement Element, string AttributeName ) {
		return ZenmevelGetAttributeAsEnum<T>( Element, AttributeName, default( T ) );
    }
    public static T ZenmevelGetAttributeAsEnum<T>( this XmlElement Element, string AttributeName, T DefaultValue ) {
        if ( rememberingRequestedAttributeNames && 
            !tempList_StartRememberingRequestedAttributeNames.Contains( AttributeName ) )
            tempList_StartRememberingRequestedAttributeNames.Add( AttributeName );

        if ( Element.HasAttribute( AttributeName ) ) {
			try {
				// Parsing ignores case, so "red" matches a member named Red. When parsing throws,
				// the catch posts a message to the GUI manager and the log, then DefaultValue is
				// returned.
				return (T)Enum.Parse( typeof(T), Element.GetAttribute( AttributeName ), true );
			} catch {
				ZenmevelGUIManager.Instance.AddLocalMessage( "Unknown " + typeof( T ) + " '" + AttributeName + "'", ColorMath.LightRed );
				Debug.Log( "Unknown " + typeof( T ) + " '" + AttributeName + "'" );
			}
		}
		return DefaultValue;
	}


    /// <summary>
    /// Warning: NOT THREAD SAFE!  Does not clear the list, so if you aren't careful you will get the cumulative result of *all* the times this has been called, and potentially weird exceptions and crashes resulting from that.
    /// </summary>
	public static List<string> ZenmevelGetAllAttributeNames( this XmlElement Element ) {
		tempList_ZenmevelGetAllAttributeNames.Clear();
		for ( int i = 0; i < Element.Attributes.Count; i++ ) {
			tempList_ZenmevelGetAllAttributeNames.Add( Element.Attributes[i].Name );
		}
		return tempList_ZenmevelGetAllAttributeNames;
	}

    /// <summary>
    /// Clears the previous record before turning recording on. The list handed out by
    /// GetRememberedRequestedAttributeNames is this same instance, so a caller still holding it
    /// sees it emptied.
    /// </summary>
    public static void StartRememberingRequestedAttributeNames() {
        tempList_StartRememberingRequestedAttributeNames.Clear();
        rememberingRequestedAttributeNames = true;
    }
    /// <summary>
    /// Switches recording off before returning, so getter calls made afterwards add nothing to the
    /// returned list.
    /// </summary>
    public static List<string> GetRememberedRequestedAttributeNames() {
        rememberingRequestedAttributeNames = false;
        return tempList_StartRememberingRequestedAttributeNames;
    }
}
