/*
 * Named sync-size tiers whose implicit values start at zero with One.
 */
using Lidgren.Network;
public enum NetworkSyncSize
{
    One,//Must be first
    OneHundred,
    OneThousand,
    NOver2400,
    NOver2000,
    NOver1600,
    NOver1200,
    NOver800,
    NOver400
}
