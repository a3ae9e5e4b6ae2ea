/*
 * Pairs a chosen dialogue line with its topic; Create fills both fields of a new value.
 */
using System;

public struct DialogueString
{
    public DialogueTopic Topic;
    public string String;

    public static DialogueString Create( DialogueTopic Topic, string String )
    {
        DialogueString result = new DialogueString();
        result.Topic = Topic;
        result.String = String;
        return result;
    }
}
