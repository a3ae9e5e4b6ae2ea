/*
 * Callback taking an int and string pair named IDUsernamePair, returning a bool.
 */
using Zenmevel.Universal;

    public delegate bool ChangeUsernamePopupInputDelegate( Pair<int,string> IDUsernamePair );
