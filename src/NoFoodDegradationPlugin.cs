/*
 * Keeps the player's eaten food at full strength by patching the game at load time. Awake resolves
 * the game's Player type, its nested Food type and the needed fields by reflection, caches them in
 * static fields, and then adds a Harmony prefix to every declared Player.GetTotalFoodValue method.
 * Before each of those calls runs, Prefix walks the player's food list and copies each item
 * definition's health, stamina and, if present, eitr values back into the entry. Patching happens
 * only after ResolveMembers succeeds, so Prefix can rely on the required handles being non-null.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using BepInEx;
using BepInEx.Logging;
using HarmonyLib;

namespace NoFoodDegradation
{
    [BepInPlugin("belvivan.NoFoodDegradation", "No Food Degradation", "1.0.1")]
    public class NoFoodDegradationPlugin : BaseUnityPlugin
    {
        /// <summary>
        /// Set first thing in Awake so the static Prefix can reach the plugin's instance Logger.
        /// </summary>
        private static NoFoodDegradationPlugin _instance;

        // Reflection handles, resolved once at startup and reused by the patch.
        private static MethodInfo _getFoods;
        private static FieldInfo _playerFoodsField;
        private static FieldInfo _foodItem;
        private static FieldInfo _itemShared;
        private static FieldInfo _sharedHealth;
        private static FieldInfo _sharedStamina;
        private static FieldInfo _sharedEitr;
        private static FieldInfo _foodHealth;
        private static FieldInfo _foodStamina;
        private static FieldInfo _foodEitr;

        /// <summary>
        /// Set after the first runtime error in Prefix, so later errors there are dropped without
        /// logging.
        /// </summary>
        private static bool _warnedRuntime;

        private void Awake()
        {
            _instance = this;
            try
            {
                // On any missing required member this returns before patching, so Prefix never
                // runs with unresolved handles.
                if (!ResolveMembers(Logger))
                    return;

                Type playerType = AccessTools.TypeByName("Player");
                // Filtering by name alone catches every declared overload, and each one receives
                // the same prefix.
                List<MethodInfo> targets =
                    AccessTools.GetDeclaredMethods(playerType)
                        .Where(m => m.Name == "GetTotalFoodValue")
                        .ToList();

                if (targets.Count == 0)
                {
                    Logger.LogError("Player.GetTotalFoodValue was not found - the game has changed. Mod disabled.");
                    return;
                }

                Harmony harmony = new Harmony("belvivan.NoFoodDegradation");
                // Prefix is private and static, so the lookup needs both NonPublic and Static
                // flags. Because it returns void, Harmony always runs the game's method after it.
                HarmonyMethod prefixPatch = new HarmonyMethod(
                    typeof(NoFoodDegradationPlugin).GetMethod("Prefix",
                        BindingFlags.Static | BindingFlags.NonPublic));

                foreach (MethodInfo method in targets)
                {
                    harmony.Patch(method, prefix: prefixPatch);
                }

                Logger.LogInfo("NoFoodDegradation Mod loaded. Removed all degradation from food.");
            }
            catch (Exception ex)
            {
                Logger.LogError("Failed to initialise NoFoodDegradation: " + ex);
            }
        }

        private static bool ResolveMembers(ManualLogSource log)
        {
            Type playerType = AccessTools.TypeByName("Player");
            if (playerType == null)
            {
                log.LogError("Type 'Player' not found. Mod disabled.");
                return false;
            }

            Type foodType = AccessTools.Inner(playerType, "Food");
            if (foodType == null)
            {
                log.LogError("Type 'Player.Food' not found. Mod disabled.");
                return false;
            }

            // A value-type Food would only yield copies that cannot be written
            // back, so refuse to run rather than misbehave silently.
            if (foodType.IsValueType)
            {
                log.LogError("Player.Food is now a value type; in-place edits are not possible. Mod disabled.");
                return false;
            }

            // Type.EmptyTypes limits the lookup to the parameterless overload. A null result sends
            // the code to the m_foods field instead.
            _getFoods = AccessTools.DeclaredMethod(playerType, "GetFoods", Type.EmptyTypes);
            if (_getFoods == null)
            {
                // Fall back to the field m_foods when the method is absent.
                _playerFoodsField = AccessTools.Field(playerType, "m_foods");
                if (_playerFoodsField == null)
                {
                    log.LogError("Neither Player.GetFoods() nor Player.m_foods found. Mod disabled.");
                    return false;
                }
            }

            // The value fields are fetched here but only checked further down. m_eitr may be null
            // because eitr is optional.
            _foodItem = AccessTools.Field(foodType, "m_item");
            _foodHealth = AccessTools.Field(foodType, "m_health");
            _foodStamina = AccessTools.Field(foodType, "m_stamina");
            _foodEitr = AccessTools.Field(foodType, "m_eitr");
            if (_foodItem == null)
            {
                log.LogError("Player.Food.m_item not found. Mod disabled.");
                return false;
            }

            // The item type is taken from m_item's declared field type rather than looked up by
            // name.
            _itemShared = AccessTools.Field(_foodItem.FieldType, "m_shared");
            if (_itemShared == null)
            {
                log.LogError("ItemData.m_shared not found. Mod disabled.");
                return false;
            }

            Type sharedType = _itemShared.FieldType;
            _sharedHealth = AccessTools.Field(sharedType, "m_food");
            _sharedStamina = AccessTools.Field(sharedType, "m_foodStamina");
            _sharedEitr = AccessTools.Field(sharedType, "m_foodEitr");

            // Health and stamina are both required. If either side of either pair is missing, the
            // mod does not load.
            if (_foodHealth == null || _sharedHealth == null || _foodStamina == null || _sharedStamina == null)
            {
                log.LogError("Food health/stamina fields not found. Mod disabled.");
                return false;
            }

            // This is only a warning. Prefix checks both eitr handles before writing, so it skips
            // eitr when either is null.
            if (_foodEitr == null || _sharedEitr == null)
            {
                log.LogWarning("Eitr food fields not found; only health and stamina will be preserved.");
            }

            return true;
        }

        // Refills each equipped food's remaining values from its item definition
        // before the game computes the totals.
        private static void Prefix(object __instance)
        {
            try
            {
                // Prefers GetFoods over m_foods, the same order ResolveMembers used to choose
                // which handle to set.
                object foodsValue = _getFoods != null
                    ? _getFoods.Invoke(__instance, null)
                    : _playerFoodsField.GetValue(__instance);
                // If the result is null or not enumerable, the prefix does nothing and the game
                // computes its totals from the current values.
                IEnumerable foods = foodsValue as IEnumerable;
                if (foods == null)
                    return;

                foreach (object food in foods)
                {
                    // A null entry, item or shared definition is skipped, and that entry keeps its
                    // current values.
                    if (food == null) continue;

                    object itemData = _foodItem.GetValue(food);
                    if (itemData == null) continue;

                    object shared = _itemShared.GetValue(itemData);
                    if (shared == null) continue;

                    // Overwrites the entry's remaining value with the definition's value. For
                    // example, an item defining m_food 30 whose entry has fallen to 12 is set back
                    // to 30 before the total is summed. If the two fields' types differ, SetValue
                    // throws and the catch below handles it.
                    _foodHealth.SetValue(food, _sharedHealth.GetValue(shared));
                    _foodStamina.SetValue(food, _sharedStamina.GetValue(shared));
                    if (_foodEitr != null && _sharedEitr != null)
                    {
                        _foodEitr.SetValue(food, _sharedEitr.GetValue(shared));
                    }
                }
            }
            catch (Exception ex)
            {
                // Log once rather than on every call if something goes wrong while running.
                if (_warnedRuntime)
                    return;
                // The flag is set before logging, so this message appears at most once per
                // session.
                _warnedRuntime = true;
                _instance.Logger.LogError("NoFoodDegradation runtime error (logged once): " + ex);
            }
        }
    }
}
