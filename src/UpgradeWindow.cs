/*
 * Builds and fills a singleton dialog where the local player's controlled character spends upgrade
 * stones on health, magical attack or max mana. SubclassInit lays out a portrait beside a column
 * of stat labels, followed by three upgrade buttons and a close button. ShowForEntity opens the
 * dialog: it initializes lazily, reads the character's current stats and stone count, and writes
 * each button's current and next value, stone cost and upgrades applied. Clicking an upgrade
 * button queues the matching ability on the controlled entity. Nothing in this class rewrites the
 * text afterwards; ShowForEntity has to run again.
 */
using System.Linq;
using System.IO;
using UnityEngine;

public class UpgradeWindow : AbstractZenmevelWindow
{
	public static UpgradeWindow Instance = new UpgradeWindow();
	private ZenmevelLabel lblCharacterImage;
	private ZenmevelLabel lblCharacterName;
	private ZenmevelLabel lblCharacterHealth;
	private ZenmevelLabel lblCharacterAttack;
	private ZenmevelLabel lblCharacterMana;
	private ZenmevelLabel lblAvailableUpgradeStones;
	private ZenmevelLabel lblRemainingUpgrades;
	private ZenmevelButton btnUpgradeHealth;
	private ZenmevelButton btnUpgradeAttack;
	private ZenmevelButton btnUpgradeMana;
	
	private UpgradeWindow()
	{
		this.AllowsDragging = false;
	}

	protected override void SubclassReinitializeForNewGame()
	{
	}

	protected override void SubclassInit()
	{
		// lblCharacterImage is the first control created, so a non-null value means the layout
		// already exists and it is not built twice.
		if (this.lblCharacterImage != null)
		{
			return;
		}
		this.BeginRow();
		// A 128x128 portrait, followed by an empty 20x20 label used as a spacer before the stat
		// column.
		this.lblCharacterImage = this.AddLabel(128, 128, "");
		this.AddLabel(20, 20, "");
		this.BeginVerticalGroupWithinRow();
		int labelWidth = 300;
		this.lblCharacterName = this.AddLabel(labelWidth, 25, "");
		this.lblCharacterHealth = this.AddLabel(labelWidth, 16, "");
		this.lblCharacterAttack = this.AddLabel(labelWidth, 16, "");
		this.lblCharacterMana = this.AddLabel(labelWidth, 16, "");
		this.lblAvailableUpgradeStones = this.AddLabel(labelWidth, 16, "");
		this.lblRemainingUpgrades = this.AddLabel(labelWidth, 16, "");
		// Each handler adds a localized explanation line to the next tooltip while the label is
		// hovered.
		this.lblCharacterHealth.SetMouseoverDelegate(delegate
		{
			ZenmevelGUIManager.Instance.AddLineToNextTooltip(Language.Current.GetValue("PickNewCharacterMenuTooltip_Health"), TooltipLinePriorityType.Normal);
		});
		this.lblCharacterAttack.SetMouseoverDelegate(delegate
		{
			ZenmevelGUIManager.Instance.AddLineToNextTooltip(Language.Current.GetValue("PickNewCharacterMenuTooltip_MagicalAttack"), TooltipLinePriorityType.Normal);
		});
		this.lblCharacterMana.SetMouseoverDelegate(delegate
		{
			ZenmevelGUIManager.Instance.AddLineToNextTooltip(Language.Current.GetValue("PickNewCharacterMenuTooltip_Mana"), TooltipLinePriorityType.Normal);
		});
		this.lblRemainingUpgrades.SetMouseoverDelegate(delegate
		{
			ZenmevelGUIManager.Instance.AddLineToNextTooltip(Language.Current.GetValue("CharacterStats_RemainingUpgrades_Tooltip"), TooltipLinePriorityType.Normal);
		});
		this.EndVerticalGroupWithinRow();
		this.EndRow();
		this.AddLabel(20, 2, "");
		// The buttons span the whole upper row: 128 portrait + 20 spacer + 300 column = 448.
		int width = 148 + labelWidth;
		this.AddLabel(width, 30, Language.Current.GetValue("UpgradeChoice"), BitmapFontType.SommetBlackOutline, 13f);
		this.btnUpgradeHealth = this.AddButton(width, 116, "", delegate
		{
			Game.Instance.PlaySound("TabChange", SoundType.Interface);
			// The ability type decides which stat the stone is spent on; the call bypasses resend
			// checks and other normal factors.
			QueuedAbilityUse queuedAbilityUse = QueuedAbilityUse.Create(Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity.PrimaryKeyID, Ability.Create(AbilityType.UpgradeStone_UsedForHealth));
			Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity.TryToUseAbilityWhileIgnoringResendsAndAnyOtherNormalFactors(queuedAbilityUse);
		});
		// The category image sits at the left, and TextOffset.X of 150 pushes the text past the
		// 128-pixel image.
		this.btnUpgradeHealth.MiddleImage = Game.Instance.LoadImage("Misc/Categories/CategoryHealth", 128, CompressionType.None, TextureWrapMode.Clamp);
		this.btnUpgradeHealth.IsMiddleImageCentered = false;
		this.btnUpgradeHealth.IsMainTextCentered = false;
		this.btnUpgradeHealth.TextOffset.X = 150;
		this.btnUpgradeAttack = this.AddButton(width, 116, "", delegate
		{
			Game.Instance.PlaySound("TabChange", SoundType.Interface);
			QueuedAbilityUse queuedAbilityUse = QueuedAbilityUse.Create(Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity.PrimaryKeyID, Ability.Create(AbilityType.UpgradeStone_UsedForMagicalAttack));
			Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity.TryToUseAbilityWhileIgnoringResendsAndAnyOtherNormalFactors(queuedAbilityUse);
		});
		this.btnUpgradeAttack.MiddleImage = Game.Instance.LoadImage("Misc/Categories/CategoryAttack", 128, CompressionType.None, TextureWrapMode.Clamp);
		this.btnUpgradeAttack.IsMiddleImageCentered = false;
		this.btnUpgradeAttack.IsMainTextCentered = false;
		this.btnUpgradeAttack.TextOffset.X = 150;
		this.btnUpgradeMana = this.AddButton(width, 116, "", delegate
		{
			Game.Instance.PlaySound("TabChange", SoundType.Interface);
			QueuedAbilityUse queuedAbilityUse = QueuedAbilityUse.Create(Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity.PrimaryKeyID, Ability.Create(AbilityType.UpgradeStone_UsedForMaxMana));
			Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity.TryToUseAbilityWhileIgnoringResendsAndAnyOtherNormalFactors(queuedAbilityUse);
		});
		this.btnUpgradeMana.MiddleImage = Game.Instance.LoadImage("Misc/Categories/CategoryMana", 128, CompressionType.None, TextureWrapMode.Clamp);
		this.btnUpgradeMana.IsMiddleImageCentered = false;
		this.btnUpgradeMana.IsMainTextCentered = false;
		this.btnUpgradeMana.TextOffset.X = 150;
		this.AddButton(width, 60, Language.Current.GetValue("Close"), delegate
		{
			Game.Instance.PlaySound("TabChange", SoundType.Interface);
			// Only hides the window; no fields are reset.
			this.ShouldBeDrawnNextGUIFrame = false;
		});
		this.SetFromControls();
	}

	public void ShowForEntity()
	{
		GameEntity currentlyControlledEntity = Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity;
		// Returns silently when there is no controlled entity or either sub-data is missing,
		// because the portrait, name and upgrade counts below all read from them.
		if (currentlyControlledEntity == null || currentlyControlledEntity.TypeData.ActorSubData == null || currentlyControlledEntity.CharacterInstanceSubData == null)
		{
			return;
		}
		// Init must run before any label or button is written below.
		if (!this.HasInitialized)
		{
			this.Init();
		}
		// This single count is displayed and also decides the red or green cost text for all three
		// upgrades.
		int countOfItemWithTypeAndAbilityType = currentlyControlledEntity.Inventory.GetCountOfItemWithTypeAndAbilityType(InventoryItemType.SingleUseAbilityObject, AbilityType.UpgradeStone);
		this.lblCharacterImage.Image = currentlyControlledEntity.TypeData.ActorSubData.GetPortraitImage(currentlyControlledEntity.CharacterInstanceSubData.PortraitIndex);
		this.lblCharacterName.SetText(currentlyControlledEntity.GetEffectiveEntityName(), BitmapFontType.SommetBlackOutline, 14f);
		// Bracketed hex tags colour the caption grey and the value white; "#,##0.#" turns 1234.56
		// into "1,234.6".
		this.lblCharacterHealth.SetText("[#999999]" + Language.Current.GetValue("CharacterStats_Health") + ": [#ffffff]" + currentlyControlledEntity.GetEffectiveMaxStamina(HealthMaxType.Normal).ToString("#,##0.#"), BitmapFontType.SommetBlackOutline, 13f);
		string[] attackParts = new string[5];
		attackParts[0] = "[#999999]";
		attackParts[1] = Language.Current.GetValue("CharacterStats_Attack");
		attackParts[2] = ": [#ffffff]";
		// The percentage is scaled by 100 and rounded to a whole number, e.g. 1.254 shows as
		// "125".
		float floatValue = currentlyControlledEntity.GetEffectiveAttackStrengthPercentage(0) * 100f;
		attackParts[3] = floatValue.ToString("0");
		attackParts[4] = "%";
		this.lblCharacterAttack.SetText(string.Concat(attackParts), BitmapFontType.SommetBlackOutline, 13f);
		this.lblCharacterMana.SetText(string.Concat(new object[]
		{
			"[#999999]",
			Language.Current.GetValue("CharacterStats_Mana"),
			": [#ffffff]",
			currentlyControlledEntity.GetEffectiveMaxMana()
		}), BitmapFontType.SommetBlackOutline, 13f);
		this.lblAvailableUpgradeStones.SetText("[#999999]" + Language.Current.GetValue("CharacterStats_AvailableUpgradeStones") + ": [#ffffff]" + countOfItemWithTypeAndAbilityType.ToString("#,##0"), BitmapFontType.SommetBlackOutline, 13f);
		// The remaining-upgrades count is shown over a fixed 10, e.g. "7/10".
		this.lblRemainingUpgrades.SetText(string.Concat(new object[]
		{
			"[#999999]",
			Language.Current.GetValue("CharacterStats_RemainingUpgrades"),
			": [#ffffff]",
			currentlyControlledEntity.CharacterInstanceSubData.GetRemainingUpgrades(),
			"/",
			10
		}), BitmapFontType.SommetBlackOutline, 13f);
		// A multiplier of 1 shows 0 applied and 3 shows 2. The value is clamped so a multiplier of
		// 0 does not display -1.
		int healthUpgradesApplied = currentlyControlledEntity.CharacterInstanceSubData.MaxHealthMultiplier - 1;
		if (healthUpgradesApplied < 0)
			healthUpgradesApplied = 0;
		int stonesNeeded = currentlyControlledEntity.CalculateNumberOfUpgradeStonesNeededForNextHealthMultiplier();
		// The red key is used when stones are fewer than needed; e.g. 2 owned against 3 needed is
		// red, and 3 against 3 is green.
		string costKey = (countOfItemWithTypeAndAbilityType < stonesNeeded) ? "CharacterStats_UpgradeCostRed" : "CharacterStats_UpgradeCostGreen";
		string[] healthParts = new string[10];
		healthParts[0] = "[#999999]";
		healthParts[1] = string.Format(Language.Current.GetValue("CharacterStats_Upgrade"), Language.Current.GetValue("CharacterStats_Health"));
		healthParts[2] = ": [#ffffff]";
		healthParts[3] = currentlyControlledEntity.GetEffectiveMaxStamina(HealthMaxType.Normal).ToString("#,##0.#");
		healthParts[4] = " => [#26ff26]";
		// The next health adds the unboosted base stamina to the current effective value, e.g. 150
		// effective + 100 base shows "150 => 250".
		healthParts[5] = (currentlyControlledEntity.GetEffectiveMaxStamina(HealthMaxType.Normal) + currentlyControlledEntity.GetEffectiveMaxStamina(HealthMaxType.NoBonusesOrMultipliers)).ToString("#,##0.#");
		healthParts[6] = "\n";
		healthParts[7] = string.Format(Language.Current.GetValue(costKey), stonesNeeded);
		healthParts[8] = "\n";
		healthParts[9] = string.Format(Language.Current.GetValue("CharacterStats_UpgradesApplied"), healthUpgradesApplied);
		this.btnUpgradeHealth.SetText(string.Concat(healthParts));
		stonesNeeded = currentlyControlledEntity.CalculateNumberOfUpgradeStonesNeededForNextMagicalAttackUpgrade();
		costKey = ((countOfItemWithTypeAndAbilityType < stonesNeeded) ? "CharacterStats_UpgradeCostRed" : "CharacterStats_UpgradeCostGreen");
		string[] attackUpgradeParts = new string[10];
		attackUpgradeParts[0] = "[#999999]";
		attackUpgradeParts[1] = string.Format(Language.Current.GetValue("CharacterStats_Upgrade"), Language.Current.GetValue("CharacterStats_Attack"));
		attackUpgradeParts[2] = ": [#ffffff]";
		floatValue = currentlyControlledEntity.GetEffectiveAttackStrengthPercentage(0) * 100f;
		attackUpgradeParts[3] = floatValue.ToString("0");
		attackUpgradeParts[4] = "% => [#26ff26]";
		// The result for argument 1 is shown after the arrow as the attack value once the upgrade
		// is applied; argument 0 gives the current value.
		floatValue = currentlyControlledEntity.GetEffectiveAttackStrengthPercentage(1) * 100f;
		attackUpgradeParts[5] = floatValue.ToString("0");
		attackUpgradeParts[6] = "%\n";
		attackUpgradeParts[7] = string.Format(Language.Current.GetValue(costKey), stonesNeeded);
		attackUpgradeParts[8] = "\n";
		attackUpgradeParts[9] = string.Format(Language.Current.GetValue("CharacterStats_UpgradesApplied"), currentlyControlledEntity.CharacterInstanceSubData.UpgradedMagicalAttackPoints);
		this.btnUpgradeAttack.SetText(string.Concat(attackUpgradeParts));
		stonesNeeded = currentlyControlledEntity.CalculateNumberOfUpgradeStonesNeededForNextMaxManaUpgrade();
		costKey = ((countOfItemWithTypeAndAbilityType < stonesNeeded) ? "CharacterStats_UpgradeCostRed" : "CharacterStats_UpgradeCostGreen");
		string[] manaParts = new string[10];
		manaParts[0] = "[#999999]";
		manaParts[1] = string.Format(Language.Current.GetValue("CharacterStats_Upgrade"), Language.Current.GetValue("CharacterStats_Mana"));
		manaParts[2] = ": [#ffffff]";
		manaParts[3] = currentlyControlledEntity.GetEffectiveMaxMana().ToString();
		manaParts[4] = " => [#26ff26]";
		// The next mana is the current maximum plus the amount one upgrade point adds.
		manaParts[5] = (currentlyControlledEntity.GetEffectiveMaxMana() + currentlyControlledEntity.GetEffectiveManaAddedPerUpgradePoint()).ToString();
		manaParts[6] = "\n";
		manaParts[7] = string.Format(Language.Current.GetValue(costKey), stonesNeeded);
		manaParts[8] = "\n";
		manaParts[9] = string.Format(Language.Current.GetValue("CharacterStats_UpgradesApplied"), currentlyControlledEntity.CharacterInstanceSubData.UpgradedMaxManaPoints);
		this.btnUpgradeMana.SetText(string.Concat(manaParts));
		// The window is made visible only after every label and button has been filled.
		this.ShouldBeDrawnNextGUIFrame = true;
	}

	protected override void SubclassPreShow()
	{
	}

	protected override bool SubclassPreRender()
	{
		// Re-centred on every render, so it stays centred if the screen size changes.
		this.CenterWindow();
		return true;
	}

	public void Close()
	{
		this.ShouldBeDrawnNextGUIFrame = false;
	}

	protected override bool CustomHandleKeyboard(KeyBind Bind)
	{
		// Both confirm and cancel close the dialog and report the key as handled.
		switch (Bind)
		{
			case KeyBind.Menu_ConfirmOrAction2:
			case KeyBind.Menu_Cancel:
				this.Close();
				return true;
			default:
				return false;
		}
	}
}
