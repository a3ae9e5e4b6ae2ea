/*
 * One supplies an int for the requesting textbox; the other takes a string and returns bool.
 */
using Zenmevel.Universal;

    public delegate int ZenmevelIntegerForTextboxDelegate( ZenmevelTextbox Requestor );
    public delegate bool ZenmevelProcessStringInputDelegate( string Input );
