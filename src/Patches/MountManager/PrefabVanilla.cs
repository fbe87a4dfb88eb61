/*
 * Turns live vanilla creatures into rideable mounts and gives their potion items a visible world
 * model. SetupVanillaMount skips creatures already set up, registers an AddSaddle RPC and calls
 * BuildMountStructure. That method ensures a Tameable, builds a Mount, Mount.001, attachpoint,
 * saddle chain of transforms and puts a Sadle with derived stamina on the saddle. It also links
 * the Tameable to the MonsterAI, zeroes its hostile and wandering settings and re-enables hidden
 * visuals; ownership is claimed and the manager component added only after it returns. Separate
 * Harmony patches clone a creature's Visual into potion_vanilla_ items, fill a missing drop prefab
 * before Humanoid.DropItem, and add physics to items returned by ItemDrop.DropItem.
 */
using HarmonyLib;
using System;
using System.Collections.Generic;
using UnityEngine;
using MagicalMounts.Core.MountManager;
using MagicalMounts.Patches.Creature.UI;

namespace MagicalMounts.Patches.MountManager
{
    [HarmonyPatch(typeof(UnityEngine.Object), nameof(UnityEngine.Object.Instantiate), new[] { typeof(UnityEngine.GameObject), typeof(UnityEngine.Vector3), typeof(Quaternion) })]
    public static class PrefabVanilla
    {
        // Creature prefab names kept in a HashSet with default string comparison, so lookups are
        // exact and case-sensitive; "gd_king" must be matched in lower case.
        public static readonly HashSet<string> ManagedVanillaCreatures = new HashSet<string>
        {
            "Hen", "Boar", "Neck", "Greyling", "Greydwarf", "Greydwarf_Elite", "Greydwarf_Shaman",
            "Troll", "Skeleton", "Skeleton_Poison", "Ghost", "TentaRoot", "Bjorn", "Abomination",
            "Blob", "BlobElite", "Draugr", "Draugr_Elite", "Leech", "Surtling", "Wraith",
            "BogWitchKvastur", "Wolf", "Hatchling", "Fenring", "StoneGolem", "Bat", "Ulv", "Fenring_Cultist",
            "Deathsquito", "Goblin", "GoblinBrute", "GoblinShaman", "BlobTar", "Lox", "Seeker",
            "SeekerBrood", "SeekerBrute", "Tick", "Gjall", "Dverger", "DvergerMage", "DvergerMageFire",
            "DvergerMageIce", "DvergerMageSupport", "Charred_Archer", "Charred_Twitcher", "Charred_Mage",
            "Charred_Melee", "FallenValkyrie", "BonemawSerpent", "Volture", "Morgen", "BlobLava",
            "Asksvin", "Serpent", "Skeleton_Hildir", "Fenring_Cultist_Hildir", "GoblinBruteBros",
            "GoblinShaman_Hildir", "GoblinBrute_Hildir", "Charred_Melee_Dyrnwyn",
            "Eikthyr", "gd_king", "Bonemass", "Dragon", "GoblinKing",
            "SeekerQueen", "Fader"
        };

        // Turns a live creature into a rideable mount: adds the RPC, saddle hierarchy, taming data
        // and calmer AI, then claims ownership and adds the manager component. A Sadle on the root
        // object, or the manager component this setup adds last, counts as already set up.
        public static void SetupVanillaMount(GameObject creature, string creatureName)
        {
            // If it already has a Sadle, or this setup already ran (its Sadle sits on a child), it's already set up.
            if (creature.GetComponent<Sadle>() != null || creature.GetComponent<MagicalMounts.Core.MountManager.Component>() != null) return;

            // Register RPC handlers for Shared NPCs
            var nview = creature.GetComponent<ZNetView>();
            // A creature without a ZNetView gets no RPC handler, but the rest of the setup still
            // runs.
            if (nview != null)
            {
                // ZNetView keys its handlers by the name's stable hash, so checking that key first
                // keeps a second setup pass from registering AddSaddle again on top of an existing
                // handler.
                if (!nview.m_functions.ContainsKey("AddSaddle".GetStableHashCode()))
                {
                    // The handler ignores the sender and looks up the Tameable only when the RPC
                    // arrives, so it also finds a Tameable that BuildMountStructure adds after
                    // this registration.
                    nview.Register("AddSaddle", (sender) =>
                    {
                        Tameable tameable = creature.GetComponent<Tameable>();
                        // HaveSaddle makes repeated AddSaddle calls harmless; a creature without a
                        // Tameable ignores the RPC.
                        if (tameable != null && !tameable.HaveSaddle()) tameable.SetSaddle(true);
                    });
                }
            }

            // BuildMountStructure can return early when no parent transform is found; even then
            // the lines below still claim ownership and add the manager component, which also
            // marks the creature as set up.
            BuildMountStructure(creature, creatureName);
            
            // Ensure this client has authority to sync this creature's stats
            var view = creature.GetComponent<ZNetView>();
            // Ownership is only claimed when this client is not already the owner.
            if (view != null && !view.IsOwner())
            {
                view.ClaimOwnership();
            }

            // Add central manager for 3-layer UI and Stamina
            creature.AddComponent<MagicalMounts.Core.MountManager.Component>();
        }

        // This method handles the actual creation of all the mount's body parts 
        // and sets up its attachpoints so we can attach players later.
        private static void BuildMountStructure(GameObject creature, string creatureName)
        {
            Character characterComponent = creature.GetComponent<Character>();
            Tameable tameableComponent = creature.GetComponent<Tameable>();
            // Records whether the Tameable existed before this method adds one; the stamina
            // fallback below branches on this flag.
            bool isTameableCreature = tameableComponent != null;
            
            if (tameableComponent == null)
            {
                tameableComponent = creature.AddComponent<Tameable>();
                tameableComponent.m_commandable = true;
                
                // Use creature's actual health for scaling
                if (characterComponent != null)
                {
                    float creatureHealth = characterComponent.GetMaxHealth();
                    // Both timers scale with max health and are clamped. For 200 health: fed 400
                    // s, taming 2000 s. For 100 health: 200 and 1000 clamp up to 300 and 1800. For
                    // 1000 health: 2000 and 10000 clamp down to 1800 and 7200.
                    tameableComponent.m_fedDuration = Mathf.Clamp(creatureHealth * 2f, 300f, 1800f);
                    tameableComponent.m_tamingTime = Mathf.Clamp(creatureHealth * 10f, 1800f, 7200f);
                }
                else
                {
                    tameableComponent.m_fedDuration = 300f; // Default: 5 minutes
                    tameableComponent.m_tamingTime = 1800f; // Default: 30 minutes
                }
            }
            else
            {
                // For mount/mountable species, enable commandable (tameable is used for mount functionality)
                tameableComponent.m_commandable = true;
            }

            // When no parent transform is found, nothing below runs: no hierarchy, saddle,
            // stamina, AI changes or visual fixes. A Tameable added above stays on the creature.
            Transform visualTransform = MagicalMounts.Patches.Creature.UI.Camera.GetMountParentTransform(creature);
            if (visualTransform == null) return;

            // Build the hierarchy: Mount -> Mount.001 -> attachpoint -> saddle
            GameObject mountRootGameObject = new GameObject("Mount");
            // Zero local position and identity rotation make the Mount root sit exactly on the
            // parent transform and move with it.
            mountRootGameObject.transform.SetParent(visualTransform);
            mountRootGameObject.transform.localPosition = UnityEngine.Vector3.zero;
            mountRootGameObject.transform.localRotation = UnityEngine.Quaternion.identity;

            GameObject mountPivotGameObject = new GameObject("Mount.001");
            mountPivotGameObject.transform.SetParent(mountRootGameObject.transform);
            mountPivotGameObject.transform.localPosition = UnityEngine.Vector3.zero;
            mountPivotGameObject.transform.localRotation = UnityEngine.Quaternion.identity;

            // The rider's attach point takes its offset and rotation from the Camera helper's
            // values, applied locally under Mount.001.
            UnityEngine.Vector3 attachPointPosition = MagicalMounts.Patches.Creature.UI.Camera.GetCameraPosition();
            UnityEngine.Quaternion attachPointRotation = MagicalMounts.Patches.Creature.UI.Camera.GetCameraRotation();

            GameObject attachPointGameObject = new GameObject("attachpoint");
            attachPointGameObject.transform.SetParent(mountPivotGameObject.transform);
            attachPointGameObject.transform.localPosition = attachPointPosition;
            attachPointGameObject.transform.localRotation = attachPointRotation;

            // The saddle sits at zero offset under the attach point, so the Sadle component and
            // the rider anchor share one position.
            GameObject saddleGameObject = new GameObject("saddle");
            saddleGameObject.transform.SetParent(attachPointGameObject.transform);
            saddleGameObject.transform.localPosition = UnityEngine.Vector3.zero;
            saddleGameObject.transform.localRotation = UnityEngine.Quaternion.identity;

            // Get stamina values from existing Sadle component or calculate fallback
            Sadle existingSadle = creature.GetComponent<Sadle>();
            float maxStamina;
            float staminaRegen;
            
            // A Sadle on the root keeps its own stamina values; otherwise they are derived from
            // health below.
            if (existingSadle != null)
            {
                maxStamina = existingSadle.m_maxStamina;
                staminaRegen = existingSadle.m_staminaRegen;
            }
            else
            {
                // Fallback: Calculate stamina from the creature's health
                if (isTameableCreature)
                {
                    // Without a Character there is no health to scale from, so fixed values of 200
                    // stamina and 10 regen are used.
                    if (characterComponent != null)
                    {
                        // Max stamina is half of max health, clamped to 100 to 500, and regen is 5
                        // percent of that, so it runs from 5 to 25. Example: 500 health gives 250
                        // stamina and 12.5 regen; 2000 health clamps to 500 and 25.
                        maxStamina = Mathf.Clamp(characterComponent.GetMaxHealth() * 0.5f, 100f, 500f);
                        staminaRegen = Mathf.Clamp(maxStamina * 0.05f, 5f, 25f);
                    }
                    else { maxStamina = 200f; staminaRegen = 10f; }
                }
                else
                {
                    // Same derivation as the tameable branch: half of health clamped to 100 to
                    // 500, with regen at 5 percent.
                    if (characterComponent != null)
                    {
                        maxStamina = Mathf.Clamp(characterComponent.GetMaxHealth() * 0.5f, 100f, 500f);
                        staminaRegen = Mathf.Clamp(maxStamina * 0.05f, 5f, 25f);
                    }
                    else { maxStamina = 200f; staminaRegen = 10f; }
                }
            }

            // The Sadle goes on the saddle child, not the root, so a root-level Sadle check alone
            // would not find it on a second pass.
            Sadle saddleComponent = saddleGameObject.AddComponent<Sadle>();
            // Riders must be within 2 units to use the saddle.
            saddleComponent.m_maxUseRange = 2f;
            saddleComponent.m_attachPoint = attachPointGameObject.transform;
            saddleComponent.m_maxStamina = maxStamina;
            saddleComponent.m_staminaRegen = staminaRegen;

            // Save stamina (only if ZDO exists)
            var nview = creature.GetComponent<ZNetView>();
            // GetZDO is only called on a valid view; the mount starts with full stamina stored
            // under the "stamina" key.
            if (nview != null && nview.IsValid())
            {
                nview.GetZDO()?.Set("stamina", maxStamina);
            }

            // Points the Tameable at the new Sadle so saddle checks go through this child
            // component.
            tameableComponent.m_saddle = saddleComponent;

            MonsterAI monsterAIComponent = creature.GetComponent<MonsterAI>();
            // Creatures without a MonsterAI keep their AI untouched and get no food items.
            if (monsterAIComponent != null)
            {
                // Link the Tameable so MonsterAI knows we are a tamed creature
                monsterAIComponent.m_tamable = tameableComponent;

                // Add the items the creature normally eats so we can store them in the mount's inventory
                if (monsterAIComponent.m_consumeItems != null && monsterAIComponent.m_consumeItems.Count > 0)
                {
                    // Only Humanoid creatures have an inventory to hold food; others skip this
                    // step.
                    Humanoid humanoidComponent = creature.GetComponent<Humanoid>();
                    if (humanoidComponent != null && humanoidComponent.m_inventory != null)
                    {
                        foreach (ItemDrop consumeItem in monsterAIComponent.m_consumeItems)
                        {
                            // Each link from the item to its drop prefab is checked because
                            // AddItem is called with the drop prefab's name.
                            if (consumeItem != null && consumeItem.m_itemData != null && consumeItem.m_itemData.m_shared != null && consumeItem.m_itemData.m_dropPrefab != null)
                            {
                                try
                                {
                                    // Lookup by shared item name means food already in the
                                    // inventory, or listed twice in m_consumeItems, is added only
                                    // once.
                                    ItemDrop.ItemData existingItem = humanoidComponent.m_inventory.GetItem(consumeItem.m_itemData.m_shared.m_name);
                                    if (existingItem == null)
                                    {
                                        // Adds a stack of 99 by prefab name, copying the
                                        // template's quality and variant, with crafter id 0 and an
                                        // empty crafter name.
                                        humanoidComponent.m_inventory.AddItem(consumeItem.m_itemData.m_dropPrefab.name, 99, consumeItem.m_itemData.m_quality, consumeItem.m_itemData.m_variant, 0L, "");
                                    }
                                }
                                catch (Exception exception)
                                {
                                    // A failure only skips that one item; the loop carries on with
                                    // the rest of the food list.
                                    MagicalMountsPlugin.MagicalMountsLogger.LogWarning($"Failed to add consume item to vanilla mount inventory: {exception.Message}");
                                }
                            }
                        }
                    }
                }

                // Disable aggressive vanilla behaviors that would make this creature do bad things while ridden
                monsterAIComponent.m_viewRange = 0f;
                monsterAIComponent.m_viewAngle = 0f;
                // With view range, view angle and hearing range at zero, the AI has no detection
                // range left.
                monsterAIComponent.m_hearRange = 0f;
                // Random wandering and circling are switched off so the creature holds still when
                // no rider is steering it.
                monsterAIComponent.m_randomCircleInterval = 0f;
                monsterAIComponent.m_randomMoveInterval = 0f;
                monsterAIComponent.m_randomMoveRange = 0f;
                // All flight timing and altitude settings are zeroed, so flying creatures have no
                // takeoff chance or flight band.
                monsterAIComponent.m_randomFly = false;
                monsterAIComponent.m_chanceToTakeoff = 0f;
                monsterAIComponent.m_chanceToLand = 0f;
                monsterAIComponent.m_groundDuration = 0f;
                monsterAIComponent.m_airDuration = 0f;
                monsterAIComponent.m_maxLandAltitude = 0f;
                monsterAIComponent.m_takeoffTime = 0f;
                monsterAIComponent.m_flyAltitudeMin = 0f;
                monsterAIComponent.m_flyAltitudeMax = 0f;
                monsterAIComponent.m_flyAbsMinAltitude = 0f;
                // Fire, water and lava avoidance are turned off so the AI does not steer the
                // creature away from a route the rider picks.
                monsterAIComponent.m_avoidFire = false;
                monsterAIComponent.m_afraidOfFire = false;
                monsterAIComponent.m_avoidWater = false;
                monsterAIComponent.m_avoidLava = false;
                monsterAIComponent.m_skipLavaTargets = false;
                monsterAIComponent.m_avoidLavaFlee = false;
                monsterAIComponent.m_aggravatable = false;
                // All flee ranges, angles, timers and triggers are zeroed so the creature does not
                // run away from threats or when hurt.
                monsterAIComponent.m_fleeRange = 0f;
                monsterAIComponent.m_fleeAngle = 0f;
                monsterAIComponent.m_fleeInterval = 0f;
                monsterAIComponent.m_alertRange = 0f;
                monsterAIComponent.m_fleeIfHurtWhenTargetCantBeReached = false;
                monsterAIComponent.m_fleeIfNotAlerted = false;
                monsterAIComponent.m_fleeIfLowHealth = 0f;
                monsterAIComponent.m_fleeTimeSinceHurt = 0f;
                monsterAIComponent.m_fleeInLava = false;
                // Target circling, hunting, attacks on player buildings, intercept and chase
                // distance are all cleared.
                monsterAIComponent.m_circleTargetInterval = 0f;
                monsterAIComponent.m_circleTargetDuration = 0f;
                monsterAIComponent.m_circleTargetDistance = 0f;
                monsterAIComponent.m_huntPlayer = false;
                monsterAIComponent.m_attackPlayerObjects = false;
                monsterAIComponent.m_interceptTimeMax = 0f;
                monsterAIComponent.m_interceptTimeMin = 0f;
                monsterAIComponent.m_maxChaseDistance = 0f;
                // The minimum attack interval is the last AI setting changed; MonsterAI fields not
                // listed here keep their prefab values.
                monsterAIComponent.m_minAttackInterval = 0f;
            }

            // Make visuals visible
            Transform visualTransformOnCreature = global::Utils.FindChild(creature.transform, "Visual", global::Utils.IterativeSearchType.DepthFirst);
            // Depth-first search finds a "Visual" transform anywhere below the root, not only as a
            // direct child.
            if (visualTransformOnCreature != null)
            {
                visualTransformOnCreature.gameObject.SetActive(true);

                // GetComponentsInChildren with true includes inactive objects and the Visual
                // transform itself, so the whole subtree ends up active.
                foreach (Transform childTransform in visualTransformOnCreature.GetComponentsInChildren<Transform>(true))
                {
                    childTransform.gameObject.SetActive(true);
                }
            }

            // Also force-enable renderers that may have been hidden
            foreach (Renderer visualRenderer in creature.GetComponentsInChildren<Renderer>(true))
            {
                // Every renderer on the creature is covered, including ones outside Visual; only
                // disabled ones are changed.
                if (!visualRenderer.enabled)
                {
                    visualRenderer.enabled = true;
                }
            }

            // Skinned meshes also get their own GameObjects activated, so one sitting on an
            // inactive object outside Visual still shows.
            foreach (SkinnedMeshRenderer skinnedMeshRenderer in creature.GetComponentsInChildren<SkinnedMeshRenderer>(true))
            {
                skinnedMeshRenderer.enabled = true;
                skinnedMeshRenderer.gameObject.SetActive(true);
            }
        }
    }

    // ---------------------------------------------------------------------------
    // ItemDropVisualPatch: injects the creature visual when a vanilla potion
    // ItemDrop is instantiated.
    // ---------------------------------------------------------------------------
    [HarmonyPatch(typeof(ItemDrop), "Awake")]
    public static class ItemDropVisualPatch
    {
        // Full list of vanilla potion prefab names and their corresponding creature names
        private static readonly Dictionary<string, string> PotionToCreatureMap = new Dictionary<string, string>
        {
            { "potion_vanilla_Hen", "Hen" },
            { "potion_vanilla_Boar", "Boar" },
            { "potion_vanilla_Neck", "Neck" },
            { "potion_vanilla_Greyling", "Greyling" },
            { "potion_vanilla_Greydwarf", "Greydwarf" },
            { "potion_vanilla_Greydwarf_Elite", "Greydwarf_Elite" },
            { "potion_vanilla_Greydwarf_Shaman", "Greydwarf_Shaman" },
            { "potion_vanilla_Troll", "Troll" },
            { "potion_vanilla_Skeleton", "Skeleton" },
            { "potion_vanilla_Ghost", "Ghost" },
            { "potion_vanilla_TentaRoot", "TentaRoot" },
            { "potion_vanilla_Bjorn", "Bjorn" },
            { "potion_vanilla_Abomination", "Abomination" },
            { "potion_vanilla_Blob", "Blob" },
            { "potion_vanilla_BlobElite", "BlobElite" },
            { "potion_vanilla_Draugr", "Draugr" },
            { "potion_vanilla_Draugr_Elite", "Draugr_Elite" },
            { "potion_vanilla_Leech", "Leech" },
            { "potion_vanilla_Skeleton_Poison", "Skeleton_Poison" },
            { "potion_vanilla_Surtling", "Surtling" },
            { "potion_vanilla_Wraith", "Wraith" },
            { "potion_vanilla_BogWitchKvastur", "BogWitchKvastur" },
            { "potion_vanilla_Wolf", "Wolf" },
            { "potion_vanilla_Hatchling", "Hatchling" },
            { "potion_vanilla_Fenring", "Fenring" },
            { "potion_vanilla_StoneGolem", "StoneGolem" },
            { "potion_vanilla_Bat", "Bat" },
            { "potion_vanilla_Ulv", "Ulv" },
            { "potion_vanilla_Fenring_Cultist", "Fenring_Cultist" },
            { "potion_vanilla_Deathsquito", "Deathsquito" },
            { "potion_vanilla_Goblin", "Goblin" },
            { "potion_vanilla_GoblinBrute", "GoblinBrute" },
            { "potion_vanilla_GoblinShaman", "GoblinShaman" },
            { "potion_vanilla_BlobTar", "BlobTar" },
            { "potion_vanilla_Lox", "Lox" },
            { "potion_vanilla_Seeker", "Seeker" },
            { "potion_vanilla_SeekerBrood", "SeekerBrood" },
            { "potion_vanilla_SeekerBrute", "SeekerBrute" },
            { "potion_vanilla_Tick", "Tick" },
            { "potion_vanilla_Gjall", "Gjall" },
            { "potion_vanilla_Dverger", "Dverger" },
            { "potion_vanilla_DvergerMage", "DvergerMage" },
            { "potion_vanilla_DvergerMageFire", "DvergerMageFire" },
            { "potion_vanilla_DvergerMageIce", "DvergerMageIce" },
            { "potion_vanilla_DvergerMageSupport", "DvergerMageSupport" },
            { "potion_vanilla_Charred_Archer", "Charred_Archer" },
            { "potion_vanilla_Charred_Twitcher", "Charred_Twitcher" },
            { "potion_vanilla_Charred_Mage", "Charred_Mage" },
            { "potion_vanilla_Charred_Melee", "Charred_Melee" },
            { "potion_vanilla_FallenValkyrie", "FallenValkyrie" },
            { "potion_vanilla_BonemawSerpent", "BonemawSerpent" },
            { "potion_vanilla_Volture", "Volture" },
            { "potion_vanilla_Morgen", "Morgen" },
            { "potion_vanilla_BlobLava", "BlobLava" },
            { "potion_vanilla_Asksvin", "Asksvin" },
            { "potion_vanilla_Serpent", "Serpent" },
            { "potion_vanilla_Skeleton_Hildir", "Skeleton_Hildir" },
            { "potion_vanilla_Fenring_Cultist_Hildir", "Fenring_Cultist_Hildir" },
            { "potion_vanilla_GoblinBruteBros", "GoblinBruteBros" },
            { "potion_vanilla_GoblinShaman_Hildir", "GoblinShaman_Hildir" },
            { "potion_vanilla_GoblinBrute_Hildir", "GoblinBrute_Hildir" },
            { "potion_vanilla_Charred_Melee_Dyrnwyn", "Charred_Melee_Dyrnwyn" },
            { "potion_vanilla_Eikthyr", "Eikthyr" },
            { "potion_vanilla_gd_king", "gd_king" },
            { "potion_vanilla_Bonemass", "Bonemass" },
            { "potion_vanilla_Dragon", "Dragon" },
            { "potion_vanilla_GoblinKing", "GoblinKing" },
            { "potion_vanilla_SeekerQueen", "SeekerQueen" },
            { "potion_vanilla_Fader", "Fader" }
        };

        /// <summary>
        /// Runs after Awake for every ItemDrop, so the name check below filters out all non-potion
        /// items.
        /// </summary>
        [HarmonyPostfix]
        private static void Postfix(ItemDrop __instance)
        {
            if (__instance == null) return;

            // Strip the Unity "(Clone)" suffix so we can match by plain name
            string cleanName = __instance.name.Replace("(Clone)", "").Trim();
            // Example: "potion_vanilla_Wolf(Clone)" becomes "potion_vanilla_Wolf", which maps to
            // the creature prefab "Wolf".
            string creatureName;
            // Only items named in the map get a model. The value is the creature prefab name.
            if (!PotionToCreatureMap.TryGetValue(cleanName, out creatureName)) return;

            // Skip if visual already injected
            if (__instance.transform.Find("CreatureVisual") != null) return;

            // Grab the creature prefab from ZNetScene to clone its visual
            GameObject creaturePrefab = ZNetScene.instance?.GetPrefab(creatureName);
            // When ZNetScene.instance is null, the ?. operator gives null and the item stays
            // without a model.
            if (creaturePrefab == null) return;

            // Only a direct child named "Visual" is used here, unlike the depth-first search in
            // BuildMountStructure.
            Transform sourceVisual = creaturePrefab.transform.Find("Visual");
            if (sourceVisual == null) return;

            // Temporarily deactivate so we can instantiate without side-effects
            bool wasActive = sourceVisual.gameObject.activeSelf;
            // Cloning from an inactive source gives an inactive clone, so its components do not
            // wake up before they are stripped below.
            sourceVisual.gameObject.SetActive(false);
            GameObject clone = UnityEngine.Object.Instantiate(sourceVisual.gameObject);
            clone.name = "CreatureVisual";
            // The prefab's own Visual is put back to its previous active state right after the
            // clone is made.
            sourceVisual.gameObject.SetActive(wasActive);

            // Remove all animation / FX components (no scene events in a world item)
            foreach (var anim in clone.GetComponentsInChildren<CharacterAnimEvent>(true))
                UnityEngine.Object.DestroyImmediate(anim);
            // DestroyImmediate removes the components at once; a deferred Destroy would leave them
            // in place when the clone is activated a few lines below.
            foreach (var fx in clone.GetComponentsInChildren<LevelEffects>(true))
                UnityEngine.Object.DestroyImmediate(fx);

            // Parent, position, scale
            clone.transform.SetParent(__instance.transform);
            clone.transform.localPosition = Vector3.zero;
            // The model is turned 180 degrees around Y and shrunk to 15 percent under the item's
            // root.
            clone.transform.localRotation = Quaternion.Euler(0f, 180f, 0f);
            clone.transform.localScale = Vector3.one * 0.15f;
            // Activation comes after the animation and effect components are gone, so they never
            // run on the world item.
            clone.SetActive(true);

            // Add a collider to the visual
            BoxCollider boxCollider = clone.AddComponent<UnityEngine.BoxCollider>();
            // The size is in the clone's local space, so after the 0.15 scale the box is 0.075
            // units on each side relative to the item root.
            boxCollider.size = new Vector3(0.5f, 0.5f, 0.5f);

            // Snapshot to a thumbnail for the item icon
            try
            {
                // A failed snapshot only logs a warning; the injected model and collider stay in
                // place.
                ItemManager.Item.SnapshotItem(__instance, 1.3f);
            }
            catch (Exception ex)
            {
                MagicalMountsPlugin.MagicalMountsLogger.LogWarning($"Failed to snapshot item visual: {ex.Message}");
            }
        }
    }

    // ---------------------------------------------------------------------------
    // FixDropPrefab: when Humanoid.DropItem is called on an item whose dropPrefab
    // is null, scan ObjectDB for a prefab whose shared item data is the same instance,
    // then assign it so the world-drop code works without a NullReferenceException.
    // ---------------------------------------------------------------------------
    [HarmonyPatch(typeof(Humanoid), "DropItem")]
    internal static class FixDropPrefab
    {
        /// <summary>
        /// Prefix on Humanoid.DropItem; the inventory argument is not used.
        /// </summary>
        private static void Prefix(Inventory inventory, ItemDrop.ItemData item)
        {
            // Only items with no drop prefab are repaired; null items and items that already have
            // one pass through unchanged.
            if (item == null || item.m_dropPrefab != null) return;
            if (ObjectDB.instance == null) return;

            // Linear scan over every registered item prefab; the first match wins and the loop
            // stops there.
            foreach (GameObject prefab in ObjectDB.instance.m_items)
            {
                if (prefab == null) continue;
                ItemDrop itemDrop = prefab.GetComponent<ItemDrop>();
                if (itemDrop == null) continue;
                // Reference equality matches prefabs that share the very same shared-data object,
                // not ones with equal values.
                if (ReferenceEquals(itemDrop.m_itemData.m_shared, item.m_shared))
                {
                    item.m_dropPrefab = prefab;
                    break;
                }
            }
        }
    }

    // ---------------------------------------------------------------------------
    // FixDroppedItemPhysics: ensure dropped items have both a Rigidbody
    // and a Collider.
    // ---------------------------------------------------------------------------
    [HarmonyPatch(typeof(ItemDrop), "DropItem")]
    internal static class FixDroppedItemPhysics
    {
        /// <summary>
        /// Postfix receives the ItemDrop returned by DropItem; a null result is left alone.
        /// </summary>
        private static void Postfix(ItemDrop __result)
        {
            if (__result == null) return;

            // Only a missing Rigidbody is added, with mass 1; an existing one keeps its own
            // settings.
            if (__result.GetComponent<Rigidbody>() == null)
            {
                Rigidbody rb = __result.gameObject.AddComponent<Rigidbody>();
                rb.mass = 1f;
            }

            // GetComponent<Collider> accepts any collider type on the root object, so a 0.3-unit
            // box is added only when the root has none.
            if (__result.GetComponent<Collider>() == null)
            {
                BoxCollider box = __result.gameObject.AddComponent<BoxCollider>();
                box.size = new Vector3(0.3f, 0.3f, 0.3f);
            }
        }
    }
}
