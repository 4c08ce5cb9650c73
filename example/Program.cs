using System;
using System.Collections.Generic;
using System.Reflection;
using NoFoodDegradation;

namespace Example
{
    // Does the host's part: the game's player and foods, then the loader starting the plug-in.
    public static class Program
    {
        public static void Main()
        {
            // The game's assembly is in use before the loader looks for plug-ins.
            Player player = new Player();
            player.m_foods = new List<Player.Food>
            {
                AgedFood(30f, 20f, 10f, 12f, 8f, 0f),
                AgedFood(25f, 40f, 5f, 10f, 15f, 2f),
                new Player.Food { m_health = 3f, m_stamina = 4f, m_eitr = 1f },
            };
            PrintTotals("Before the plug-in", player);

            // As Unity does for a plug-in that the loader adds: construct it, then call its Awake.
            NoFoodDegradationPlugin plugin = new NoFoodDegradationPlugin();
            typeof(NoFoodDegradationPlugin)
                .GetMethod("Awake", BindingFlags.Instance | BindingFlags.NonPublic)
                .Invoke(plugin, null);

            PrintTotals("With the plug-in", player);
        }

        private static Player.Food AgedFood(float fullHealth, float fullStamina, float fullEitr, float health, float stamina, float eitr)
        {
            ItemData item = new ItemData
            {
                m_shared = new ItemData.SharedData { m_food = fullHealth, m_foodStamina = fullStamina, m_foodEitr = fullEitr },
            };
            return new Player.Food { m_item = item, m_health = health, m_stamina = stamina, m_eitr = eitr };
        }

        private static void PrintTotals(string label, Player player)
        {
            player.GetTotalFoodValue(out float hp, out float stamina, out float eitr);
            Console.WriteLine("{0}: health {1}, stamina {2}, eitr {3}", label, hp, stamina, eitr);
        }
    }
}
