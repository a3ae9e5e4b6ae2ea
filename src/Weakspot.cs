/*
 * Defines a table of hit effects per weakspot type and places weakspot rectangles on game
 * entities. Initialize builds one WeakspotTypeData per enum value into Lookup, and each entry
 * carries a damage multiplier, floating-text templates, an ongoing condition, a triggering element
 * and an ability. A Weakspot pairs a rectangle, stored relative to its entity, with one shared
 * Lookup entry. It is saved as the type index followed by four ints, and it is mapped into world
 * space by scaling it, offsetting it by the entity location and mirroring it when the entity faces
 * west. Initialize must run before Create or DeserializeFrom, because both read Lookup and would
 * otherwise get a null TypeData.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class WeakspotTypeData
{
    /// <summary>
    /// Indexed by the integer value of WeakspotType. The Length sentinel sets the size, so every
    /// value below Length has a slot.
    /// </summary>
    public static WeakspotTypeData[] Lookup = new WeakspotTypeData[(int)WeakspotType.Length];

    private static Boolean HasInitialized = false;

    public static void Initialize()
    {
        // Repeated calls return here and keep the existing instances, so Weakspots that already
        // reference an entry stay linked to the live table.
        if (HasInitialized)
            return;
        HasInitialized = true;

        // None gets an entry too, which keeps its defaults. Length itself is excluded.
        for (WeakspotType type = WeakspotType.None; type < WeakspotType.Length; type++)
        {
            Lookup[(int)type] = new WeakspotTypeData(type);
        }
    }

    public WeakspotType Type = WeakspotType.None;

    public readonly List<NonSimFloatingTextTemplate> NonSimFloatingTextTemplates = new List<NonSimFloatingTextTemplate>();

    /// <summary>
    /// Stored in hundredths: the default of 100 leaves damage as it is, and the cases below set
    /// 200, 25 and 10.
    /// </summary>
    public Int32 DamageMultiplierTimes100 = 100;
    public OngoingConditionType OngoingConditionTypeToApply = OngoingConditionType.None; //we don't use the def, because we simply don't need special progress tracking for preview timers here on weakspots, ever
    public Boolean ApplyOngoingConditionToParentEntityInsteadOfSelf = false;
    public Boolean IsAggressivelyCollided = false;
    public String ReplacementDamageText = ""; //only for cases where we do not want the damage taken to show!
    public MagicElement TriggeredByElement = MagicElement.None;
    public AbilityType AbilityToUseWhenDamaged = AbilityType.None;

    /// <summary>
    /// Each case is built from localized strings, so Language.Current must be ready before
    /// Initialize runs.
    /// </summary>
    public WeakspotTypeData(WeakspotType Type)
    {
        this.Type = Type;

        switch (this.Type)
        {
            // These types keep all the field defaults: no text, a multiplier of 100, no condition
            // and no ability.
            case WeakspotType.None:
            case WeakspotType.Length:
                break;
            case WeakspotType.ExtraDamage_100Percent:
                // This is the only case that sets ReplacementDamageText. The other cases show
                // their text through floating-text templates instead.
                ReplacementDamageText = Language.Current.GetValue("WeakspotType_TextToDisplayOnHit_" + Type.ToString());
                IsAggressivelyCollided = false;
                DamageMultiplierTimes100 = 200;
                break;
            case WeakspotType.TemporarilySlowMovement:
                NonSimFloatingTextTemplates.Add(NonSimFloatingTextTemplate.Create(
                    Language.Current.GetValue("WeakspotType_TextToDisplayOnHit_" + Type.ToString()), 8f, 2.5f, ColorMath.LightOrange));
                IsAggressivelyCollided = false;
                OngoingConditionTypeToApply = OngoingConditionType.FrostSlowing;
                ApplyOngoingConditionToParentEntityInsteadOfSelf = true;
                break;
            case WeakspotType.TriggerCounterAttack:
                NonSimFloatingTextTemplates.Add(NonSimFloatingTextTemplate.Create(
                    Language.Current.GetValue("WeakspotType_TextToDisplayOnHit_" + Type.ToString()), 6f, 3f, ColorMath.LightRed));
                IsAggressivelyCollided = true;
                break;
            // Two templates are added, so one hit spawns two floating texts, in list order, with
            // different speeds and lifetimes.
            case WeakspotType.JamAndReduceDamageTo25Percent:
                NonSimFloatingTextTemplates.Add(NonSimFloatingTextTemplate.Create(
                    Language.Current.GetValue("WeakspotType_TextToDisplayOnHit_ReducedDamage_25Percent"), 14f, 2f, ColorMath.White));
                NonSimFloatingTextTemplates.Add(NonSimFloatingTextTemplate.Create(
                    Language.Current.GetValue("WeakspotType_TextToDisplayOnHit_Jammed"), 5f, 5f, ColorMath.LightRed));
                IsAggressivelyCollided = false;
                DamageMultiplierTimes100 = 25;
                OngoingConditionTypeToApply = OngoingConditionType.Jammed;
                break;
            case WeakspotType.ReduceDamageTo10Percent:
                NonSimFloatingTextTemplates.Add(NonSimFloatingTextTemplate.Create(
                    Language.Current.GetValue("WeakspotType_TextToDisplayOnHit_ReducedDamage_10Percent"), 14f, 2f, ColorMath.White));
                IsAggressivelyCollided = false;
                DamageMultiplierTimes100 = 10;
                break;
            // Reuses the TemporarilySlowMovement text key rather than a key built from its own
            // type name. TriggeredByElement limits it to the BlueWater element.
            case WeakspotType.IceOnly_TemporarilySlowMovement:
                NonSimFloatingTextTemplates.Add(NonSimFloatingTextTemplate.Create(
                    Language.Current.GetValue("WeakspotType_TextToDisplayOnHit_TemporarilySlowMovement"), 8f, 2.5f, ColorMath.LightOrange));
                IsAggressivelyCollided = false;
                OngoingConditionTypeToApply = OngoingConditionType.FrostSlowing;
                TriggeredByElement = MagicElement.BlueWater;
                ApplyOngoingConditionToParentEntityInsteadOfSelf = true;
                break;
            // Reacts through AbilityToUseWhenDamaged and adds no template, so
            // CreateFloatingTextForHit draws nothing for it.
            case WeakspotType.CounterSpawnGreenAmoebas:
                //no popup here
                IsAggressivelyCollided = false;
                AbilityToUseWhenDamaged = AbilityType.GiantGreenAmoebaSpawnGreenAmoebas;
                break;
            // A WeakspotType added without a case here makes Initialize throw the first time it
            // reaches that type.
            default:
                throw new Exception("WeakspotTypeData.ctor: no switch case defined for WeakspotType '" + this.Type.ToString() + "'!");
        }
    }

}

public class Weakspot
{
    public ZenmevelRectangle BaseRelativeRectangle;
    public WeakspotTypeData TypeData;

    private Weakspot()
    {
        
    }

    /// <summary>
    /// TypeData points at the shared Lookup entry. Every weakspot of a given type sees any change
    /// made to that entry's fields.
    /// </summary>
    public static Weakspot Create(ZenmevelRectangle RelativeRectangle, WeakspotType Type)
    {
        return new Weakspot()
        {
            TypeData = WeakspotTypeData.Lookup[(int)Type],
            BaseRelativeRectangle = RelativeRectangle,
        };
    }

    /// <summary>
    /// The format is the type as an Int32, then X, Y, Width and Height with delimiters.
    /// DeserializeFrom reads the same five ints in the same order.
    /// </summary>
    public void SerializeTo(ZenmevelSerializationBuffer Buffer)
    {
        Buffer.Add((Int32)this.TypeData.Type);

        Buffer.AddDelimiterAnd(this.BaseRelativeRectangle.X);
        Buffer.AddDelimiterAnd(this.BaseRelativeRectangle.Y);
        Buffer.AddDelimiterAnd(this.BaseRelativeRectangle.Width);
        Buffer.AddDelimiterAnd(this.BaseRelativeRectangle.Height);
    }
    public static Weakspot DeserializeFrom(ZenmevelDeserializationBuffer InputBuffer, Int32 ExternalConfigurationEntitySerializationVersion)
    {
        Weakspot newSpot = new Weakspot();

        // The stored int is used directly as the Lookup index, so a value at or beyond Length
        // throws an index exception.
        newSpot.TypeData = WeakspotTypeData.Lookup[InputBuffer.ReadInt32()];

        newSpot.BaseRelativeRectangle.X = InputBuffer.ReadInt32();
        newSpot.BaseRelativeRectangle.Y = InputBuffer.ReadInt32();
        newSpot.BaseRelativeRectangle.Width = InputBuffer.ReadInt32();
        newSpot.BaseRelativeRectangle.Height = InputBuffer.ReadInt32();

        return newSpot;
    }

    public ZenmevelRectangle GetRelativeRectangle(GameEntity Entity)
    {
        // At scale 1 the base rectangle is returned as is. That needs no copy, since
        // ZenmevelRectangle fields are assigned by value in DeserializeFrom.
        if (Entity.CurrentScaleSim == 1)
            return this.BaseRelativeRectangle; //don't bother with the math if its all-in at 1.0
        // Each field is scaled and rounded separately. For example, X=8 and Width=20 at scale 1.5
        // give X=12 and Width=30.
        return ZenmevelRectangle.Create(Mathf.RoundToInt(this.BaseRelativeRectangle.X * Entity.CurrentScaleSim),
            Mathf.RoundToInt(this.BaseRelativeRectangle.Y * Entity.CurrentScaleSim),
            Mathf.RoundToInt(this.BaseRelativeRectangle.Width * Entity.CurrentScaleSim),
            Mathf.RoundToInt(this.BaseRelativeRectangle.Height * Entity.CurrentScaleSim));
    }
    /// <summary>
    /// Returns early when the entity has no chunk or when the game runs as a multiplayer server.
    /// Otherwise it spawns one floating text per template of this type.
    /// </summary>
    public void CreateFloatingTextForHit(GameEntity Entity)
    {
        if (Entity.CurrentChunk == null)
            return; //as an entity might be being destroyed
        if (Game.Instance.ProcessMode == ProcessMode.MultiplayerServer)
            return;
        // Computed once before the loop, so all texts start at the same centre point.
        ZenmevelRectangle Pos = this.GetEffectiveRectangle(Entity);
        for (Int32 index = 0; index < this.TypeData.NonSimFloatingTextTemplates.Count; index++)
        {
            NonSimFloatingTextTemplate T = this.TypeData.NonSimFloatingTextTemplates[index];
            NonSimFloatingText Text = NonSimFloatingText.Create(T.TextToDisplayOnHit,
                BitmapFontType.SommetBlackOutline, 12f, T.TextMovementSpeedY, T.TextTimeToLive,
                DrawLayer.PreGUI_IngameFloatingText);
            Text.LocationCenter = Pos.CalculateCenterPoint().ToVector2();
            Text.Color = T.TextColor;
            Entity.CurrentChunk.NonSimFloatingTexts.Add(Text);
        }
    }

    public ZenmevelRectangle GetEffectiveRectangle(GameEntity Entity)
    {
        ZenmevelRectangle Relative = this.GetRelativeRectangle(Entity);

        Relative.X += Entity.CurrentLocation.X;
        // Y also moves by the actor's image offset, rounded to whole units.
        Relative.Y += Entity.CurrentLocation.Y + Mathf.RoundToInt(Entity.ActorInstanceSubData.AmountToOffsetImagesAndShrinkHeightY);

        // Mirrors the rectangle's centre across the entity's X. For example, location X=100,
        // relative X=10 and Width=20 give X=110 and centre 120. The centre is 20 right of the
        // entity, so X drops by 40 to 70, and the centre becomes 80.
        if (Entity.ActorInstanceSubData.Facing == ActorFacingDirection.West)
            Relative.X -= ((Relative.X + (Relative.Width >> 1)) - Entity.CurrentLocation.X) << 1;

        return Relative;
    }
}
