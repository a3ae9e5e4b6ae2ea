/*
 * Builds one KeyBindData per KeyBind value into a static array indexed by the enum value, taking a
 * localized name and description from the bind's own name. Initialize must run while
 * Language.Current is available, and before GetDataForBind, which reads the array directly.
 */
using System;

public class KeyBindData {
    private static readonly KeyBindData[] internalArray = new KeyBindData[(int)KeyBind.Length];
    public readonly KeyBind Bind;
    public readonly string Name;
    public readonly string Description;

    public KeyBindData( KeyBind Bind ) {
        this.Bind = Bind;
        if ( Bind == KeyBind.None ) {
            Name = "";
            Description = "";
        } else {
            string rawName = Bind.ToString();
            // Drops everything from "_UKB" onward, so a bind named Foo_UKB2 looks up
            // KeyBind_Name_Foo.
            int UKB = rawName.IndexOf( "_UKB" );
            string bindName;
            if ( UKB >= 0 )
                bindName = rawName.Substring( 0, UKB );
            else
                bindName = rawName;
            // Binds whose names start with "Unused" skip the lookup, leaving Name and Description
            // null.
            if ( !Bind.ToString().StartsWith( "Unused" ) ) {
                Name = Language.Current.GetValueOnce( "KeyBind_Name_" + bindName );
                Description = Language.Current.GetValueOnce( "KeyBind_Description_" + bindName );
            }
        }
    }

    public static void Initialize() {
        for ( KeyBind type = KeyBind.None; type < KeyBind.Length; type++ )
            internalArray[(int)type] = new KeyBindData( type );
    }
    public static KeyBindData GetDataForBind( KeyBind Bind ) {
        return internalArray[(int)Bind];
    }
}
