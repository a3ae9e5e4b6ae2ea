/// <summary>
/// Records what one damage or healing change did to a target: the amount, whether health ended at
/// or below zero or at its maximum, how much a shield absorbed and which condition type did the
/// absorbing, and an elemental modifier. It writes or reads these as six delimited values, and
/// DeserializeFrom reads them in exactly the order SerializeTo writes them.
/// </summary>
public struct RecordedDamageConsequence
{
    public float DamageOrHealingDoneToTarget;
    public bool TargetHadLessThanOrEqualToZeroHealthAfterChange;
    public bool TargetHadMaxHealthAfterChange;
    public int DamageAbsorbedByShield;
    public OngoingConditionType ShieldTypeDoingTheAbsorbing;
    public int ElementalMultiplierModifier;
    
    public void SerializeTo( ZenmevelSerializationBuffer Buffer )
    {
        Buffer.Add( this.DamageOrHealingDoneToTarget );
        Buffer.AddDelimiterAnd( this.TargetHadLessThanOrEqualToZeroHealthAfterChange );
        Buffer.AddDelimiterAnd( this.TargetHadMaxHealthAfterChange );
        Buffer.AddDelimiterAnd( this.DamageAbsorbedByShield );
        // The enum is sent as its int value and cast back when it is read.
        Buffer.AddDelimiterAnd( (int)this.ShieldTypeDoingTheAbsorbing );
        Buffer.AddDelimiterAnd( this.ElementalMultiplierModifier );
    }
    //GOOD EXAMPLE of deserializing a struct
    public static RecordedDamageConsequence DeserializeFrom( ZenmevelDeserializationBuffer InputBuffer )
    {
        // As a struct, the result is returned by value. `new` zero-initializes every field before
        // the reads overwrite them.
        RecordedDamageConsequence toReturn = new RecordedDamageConsequence();
        toReturn.DamageOrHealingDoneToTarget = InputBuffer.ReadFloat();
        toReturn.TargetHadLessThanOrEqualToZeroHealthAfterChange = InputBuffer.ReadBool();
        toReturn.TargetHadMaxHealthAfterChange = InputBuffer.ReadBool();
        toReturn.DamageAbsorbedByShield = InputBuffer.ReadInt32();
        toReturn.ShieldTypeDoingTheAbsorbing = (OngoingConditionType)InputBuffer.ReadInt32();
        toReturn.ElementalMultiplierModifier = InputBuffer.ReadInt32();
        return toReturn;
    }
}
