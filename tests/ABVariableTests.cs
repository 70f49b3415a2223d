/*
 * Checks how the game's A/B variables resolve their values. Each test that needs server values
 * appends entries to the list that ABTestManager.all_ab_variable_data returns, runs its asserts,
 * and then removes the same entries, so the list is left as it was found. The tests cover the
 * defaults, values of other types converted to the variable's type, text parsed into that type,
 * and lookup by name.
 */
using System.Collections.Generic;
using Xunit;

// The game's A/B variables: a local default, and the value ABTestManager holds for the
// variable's name when the A/B server sent one.
public class ABVariableTests
{
	static ABTestManager.ABVariableData variant(string name, object value)
	{
		// Both names are set to the one given and LocalValue is left null, so the value the test
		// expects is the one in LeanplumValue.
		return new ABTestManager.ABVariableData { LeanplumName = name, LeanplumValue = value, LocalName = name, LocalValue = null };
	}

	// Runs the check while ABTestManager holds the variants.
	static void with_variants(System.Action check, params ABTestManager.ABVariableData[] variants)
	{
		List<ABTestManager.ABVariableData> all = ABTestManager.all_ab_variable_data;
		all.AddRange(variants);
		// The removal is in finally, so it still runs when an assert inside check throws, and a
		// failing test leaves none of its variants for later tests.
		try
		{
			check();
		}
		finally
		{
			foreach (ABTestManager.ABVariableData data in variants)
			{
				all.Remove(data);
			}
		}
	}

	[Fact]
	public void a_variable_without_a_variant_has_its_default()
	{
		// These are the defaults expected while the list holds no entry for these names, and this
		// test adds none.
		Assert.Equal(5, ABVariables.PLAYER_RESOURCE_LIVES_MAX.Value);
		Assert.Equal(1800.0f, ABVariables.PLAYER_RESOURCE_LIVES_REGEN_RATE.Value);
		Assert.Equal("MaxLivesOne", ABVariables.get_string("MaxLivesIAPVariant"));
		Assert.False(ABVariables.get_bool("TwoDollarGemPackageActive"));
	}

	[Fact]
	public void a_variant_from_the_ab_server_wins_over_the_default()
	{
		with_variants(() =>
		{
			// The variants give a long 8L and a double 900.0, yet the asserts expect an int 8 and
			// a float 900. The variables must convert the server value to their own type, not
			// merely cast it.
			Assert.Equal(8, ABVariables.PLAYER_RESOURCE_LIVES_MAX.Value);
			Assert.Equal(8, ABVariables.get_int("MaxLives"));
			Assert.Equal(900.0f, ABVariables.PLAYER_RESOURCE_LIVES_REGEN_RATE.Value);
			Assert.True(ABVariables.get_bool("TwoDollarGemPackageActive"));
			Assert.True(((ABVariable<bool>)ABVariables.IAP_TWO_DOLLAR_GEM_PACKAGE_ACTIVE).Value);
			Assert.Equal("MaxLivesThree", ABVariables.LIVES_MAX_IAP_VARIANT.Value);
		},
		variant("MaxLives", 8L),
		variant("LivesRegenRate", 900.0),
		variant("TwoDollarGemPackageActive", true),
		variant("MaxLivesIAPVariant", "MaxLivesThree"));

		// Without the variants the defaults are back.
		Assert.Equal(5, ABVariables.PLAYER_RESOURCE_LIVES_MAX.Value);
		// The same variable that the first test reads by the name MaxLivesIAPVariant is read here
		// through its field, and it is back to its default.
		Assert.Equal("MaxLivesOne", ABVariables.LIVES_MAX_IAP_VARIANT.Value);
	}

	[Fact]
	public void a_variant_sent_as_text_is_read_as_the_variables_type()
	{
		with_variants(() =>
		{
			// The server values are the strings "50", "1.5" and "True", and they are expected to
			// parse into int 50, float 1.5 and true.
			Assert.Equal(50, ABVariables.PLAYER_RESOURCE_PRICES_LIVES[0].Value);
			Assert.Equal(1.5f, ABVariables.PLAYER_RESOURCE_GEMS_SPAWN_RATE_MULTIPLIER.Value);
			Assert.True(ABVariables.PLAYER_RESOURCE_LIVES_PRORATED_PRICE.Value);
		},
		variant("RestoreLivesGemCost", "50"),
		variant("GemSpawnRateMultiplier", "1.5"),
		variant("LifeRestoreProratedCost", "True"));
	}

	[Fact]
	public void variables_are_found_by_name()
	{
		Assert.Same(ABVariables.PLAYER_RESOURCE_LIVES_MAX, ABVariables.find("MaxLives"));
		// An element of the POWER_UP_PRICES_FIREBALL array is found through its own Name, so array
		// entries can be looked up too, through ABVariableBase.find as well as ABVariables.find.
		Assert.Same(ABVariables.POWER_UP_PRICES_FIREBALL[1], ABVariableBase.find(ABVariables.POWER_UP_PRICES_FIREBALL[1].Name));
		Assert.Null(ABVariableBase.find("NoSuchVariable"));
		// An unknown name gives null from find, and get_int gives 0 for it instead of throwing.
		Assert.Equal(0, ABVariables.get_int("NoSuchVariable"));
	}
}
