/*
 * A crest that needs a charge, with a Fireball spell gem socketed, is given to the character.
 * Holding key 1 must start concentration tied to that crest and build it to a magnitude of 1
 * without casting. Releasing the key must cast a Fireball made by the character and end the
 * concentration.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;
using static PlayDriver;

[Collection( "Game" )]
public class CrestTests
{
    [Fact]
    public void ACrestHeldOnItsKeyChargesByConcentratingAndCastsItsSocketedSpellWhenLetGo()
    {
        GameDriver.Start();
        try
        {
            GameDriver.CreateWorld( "Crest" + Guid.NewGuid().ToString( "N" ).Substring( 0, 8 ) );
            CloseHint();
            // Nothing in a new world hands out a crest, so one that needs a charge, with a fireball
            // gem in its socket, is given to the character; it goes on the ability bar's first slot.
            InventoryItem crest = InventoryItem.Create( InventoryItemType.Crest );
            crest.AddEquipEffect( InventoryItemEquipEffectType.RequiresCharge, InventoryItemEquipEffectMagnitudeType.Weak );
            crest.AddGemSocket( InventoryItem.CreateAbilityRelated( InventoryItemType.SpellGem, AbilityType.Fireball ) );
            Character.AddItemToInventory( crest );
            Chunk chunk = Character.CurrentChunk;
            // This condition checks the chunk captured at the start for a Fireball whose creator
            // ID is the character's.
            Func<bool> fireballCast = () => chunk.GameEntities.Any( Entity => Entity.TypeData.Type == GameEntityType.Fireball && Entity.CreatedByEntityWithID == Character.PrimaryKeyID );

            Input.PressKey( KeyCode.Alpha1 );
            // The inner finally releases the key even when an assert fails, so it is not left
            // held.
            try
            {
                Assert.True( GameDriver.RunUntil( () => Character.GetHasCondition( OngoingConditionType.ConcentratingOnSpellCrest ), 30 ) );
                OngoingCondition concentration = Character.GetCondition( OngoingConditionType.ConcentratingOnSpellCrest );
                Assert.True( concentration.RelatedSpellCrest.GetIsSameItemAs( crest, false ) );
                Assert.True( GameDriver.RunUntil( () => concentration.AccumulatedMagnitude >= 1f, 120 ) );
                // No Fireball may appear while the key is still held, even at full magnitude.
                Assert.False( fireballCast() );
            }
            finally
            {
                Input.ReleaseKey( KeyCode.Alpha1 );
            }
            Assert.True( GameDriver.RunUntil( fireballCast, 30 ) );
            Assert.False( Character.GetHasCondition( OngoingConditionType.ConcentratingOnSpellCrest ) );
        }
        finally
        {
            BackToMainMenu();
        }
    }
}
