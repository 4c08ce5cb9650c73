using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using HarmonyLib;
using Xunit;

namespace NoFoodDegradation.Tests
{
    // Harmony's patches and the plug-in's statics last for the process, so the plug-in is loaded
    // once here, after the game's types are in use, as the loader would.
    public class PluginTests
    {
        private static readonly string _loadOutput;

        // A static constructor, so the load runs before any test, whichever comes first.
        static PluginTests()
        {
            // Loads the game's assembly, for the plug-in finds Player among the loaded ones.
            new Player();
            TextWriter console = Console.Out;
            StringWriter output = new StringWriter();
            Console.SetOut(output);
            try
            {
                NoFoodDegradationPlugin plugin = new NoFoodDegradationPlugin();
                typeof(NoFoodDegradationPlugin)
                    .GetMethod("Awake", BindingFlags.Instance | BindingFlags.NonPublic)
                    .Invoke(plugin, null);
            }
            finally
            {
                Console.SetOut(console);
            }
            _loadOutput = output.ToString();
        }

        private static ItemData Item(float health, float stamina, float eitr)
        {
            return new ItemData
            {
                m_shared = new ItemData.SharedData { m_food = health, m_foodStamina = stamina, m_foodEitr = eitr },
            };
        }

        private static Player.Food Food(ItemData item, float health, float stamina, float eitr)
        {
            return new Player.Food { m_item = item, m_health = health, m_stamina = stamina, m_eitr = eitr };
        }

        [Fact]
        public void LoadPatchesGetTotalFoodValue()
        {
            Assert.Contains("NoFoodDegradation Mod loaded. Removed all degradation from food.", _loadOutput);
            Patches patches = Harmony.GetPatchInfo(typeof(Player).GetMethod("GetTotalFoodValue"));
            Assert.Single(patches.Prefixes);
        }

        [Fact]
        public void TotalsAreRefilledFromTheItems()
        {
            Player.Food food = Food(Item(30f, 20f, 10f), 12f, 8f, 3f);
            Player player = new Player { m_foods = new List<Player.Food> { food } };

            for (int round = 0; round < 2; round++)
            {
                player.GetTotalFoodValue(out float hp, out float stamina, out float eitr);
                Assert.Equal((30f, 20f, 10f), (hp, stamina, eitr));
                // The food ages again between two calls.
                food.m_health = 1f;
                food.m_stamina = 1f;
                food.m_eitr = 1f;
            }
        }

        [Fact]
        public void FoodWithoutItemOrSharedDataIsSkipped()
        {
            // Both keep their remaining values, and the food after them is still refilled.
            Player player = new Player
            {
                m_foods = new List<Player.Food>
                {
                    Food(null, 3f, 4f, 1f),
                    Food(new ItemData(), 5f, 6f, 2f),
                    Food(Item(30f, 20f, 10f), 1f, 1f, 1f),
                },
            };

            player.GetTotalFoodValue(out float hp, out float stamina, out float eitr);

            Assert.Equal((38f, 30f, 13f), (hp, stamina, eitr));
        }
    }
}
