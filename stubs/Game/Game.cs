// Stand-in for the game's types that the plug-in finds by reflection, written from its callers alone:
// a player's eaten foods and the sum of what remains of them. No aging over time, no other members.
using System.Collections.Generic;

public class Player
{
    public List<Food> m_foods = new List<Food>();

    public List<Food> GetFoods()
    {
        return m_foods;
    }

    public void GetTotalFoodValue(out float hp, out float stamina, out float eitr)
    {
        hp = 0f;
        stamina = 0f;
        eitr = 0f;
        foreach (Food food in m_foods)
        {
            hp += food.m_health;
            stamina += food.m_stamina;
            eitr += food.m_eitr;
        }
    }

    // What remains of an eaten food.
    public class Food
    {
        public ItemData m_item;
        public float m_health;
        public float m_stamina;
        public float m_eitr;
    }
}

public class ItemData
{
    public SharedData m_shared;

    // The item's full food values.
    public class SharedData
    {
        public float m_food;
        public float m_foodStamina;
        public float m_foodEitr;
    }
}
