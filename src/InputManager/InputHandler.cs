using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using Normal.Realtime;
using Normal.Examples.Cube_Player.Scripts;
using BananaTree;
using StoneM;

namespace InputManager
{
    /// <summary>
    /// Turns this client's mouse clicks into unit orders. A left click selects own monkeys, a right
    /// click sends the selection to gather, attack or walk. Only units whose RealtimeView is owned
    /// by this client can be selected.
    /// </summary>
    public class InputHandler : MonoBehaviour
    {
        public static InputHandler instance;

        // The units this client has selected (worker monkeys and kings)
        public List<GameObject> selectedMonkeys = new List<GameObject>();

        private RaycastHit hit;

        // What the last right click hit. At most one of stone, the trees and enemy is set.
        private StoneManager stone;
        private BananaTreeManager normalTreeHit;
        private RedBananaTreeManager redTreeHit;
        private SilverBananaTreeManager silverTreeHit;
        private bool pick, chop;
        private Transform enemy;

        void Awake()
        {
            instance = this;
        }

        /// <summary>
        /// Called every frame by MonkeyPlayerManager.Update. Clicks on the UI are ignored.
        /// </summary>
        public void HandleUnitMovement(MonkeyPlayerManager playerManager)
        {
            // Destroyed units drop out of the selection before it is used
            selectedMonkeys.RemoveAll(unit => unit == null);

            if (EventSystem.current.IsPointerOverGameObject())
                return;

            if (Input.GetMouseButtonDown(0))
            {
                GameObject unit = null;
                if (Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out hit))
                    unit = GetOwnUnit(hit.collider.gameObject);

                // Shift adds the clicked unit, otherwise it replaces the selection. A click
                // anywhere else clears the selection.
                if (unit == null || !(Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift)))
                    DeselectUnits();

                if (unit != null)
                    SelectUnit(unit);
            }
            else if (Input.GetMouseButtonDown(1) && selectedMonkeys.Count > 0)
            {
                if (!Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out hit))
                    return;

                ReadTarget(hit.collider.gameObject);

                // Every unit gets the same order. The destination is spread on a grid 2 units
                // apart, 4 per row, so the units do not pile up on the click point.
                for (int i = 0; i < selectedMonkeys.Count; i++)
                {
                    float x = (i % 4) * 2f;
                    float z = (i / 4) * 2f;

                    MonkeyPlayer monkey = selectedMonkeys[i].GetComponent<MonkeyPlayer>();
                    if (monkey != null)
                    {
                        OrderMonkey(monkey);
                        monkey.MoveUnit(hit.point, x, z);
                        continue;
                    }

                    MonkeyKingPlayer king = selectedMonkeys[i].GetComponent<MonkeyKingPlayer>();
                    if (king != null)
                    {
                        OrderKing(king);
                        king.MoveUnit(hit.point, x, z);
                    }
                }
            }
        }

        /// <summary>
        /// Returns the unit that owns the clicked collider if this client owns it, else null.
        /// </summary>
        private GameObject GetOwnUnit(GameObject hitObject)
        {
            MonkeyPlayer monkey = hitObject.GetComponentInParent<MonkeyPlayer>();
            if (monkey != null)
                return IsOwnedLocally(monkey.gameObject) ? monkey.gameObject : null;

            MonkeyKingPlayer king = hitObject.GetComponentInParent<MonkeyKingPlayer>();
            if (king != null && IsOwnedLocally(king.gameObject))
                return king.gameObject;

            return null;
        }

        private bool IsOwnedLocally(GameObject unit)
        {
            RealtimeView view = unit.GetComponent<RealtimeView>();
            return view != null && view.isOwnedLocallySelf;
        }

        private void SelectUnit(GameObject unit)
        {
            if (!selectedMonkeys.Contains(unit))
                selectedMonkeys.Add(unit);

            SetSelected(unit, true);
        }

        private void DeselectUnits()
        {
            foreach (GameObject unit in selectedMonkeys)
                SetSelected(unit, false);

            selectedMonkeys.Clear();
        }

        private void SetSelected(GameObject unit, bool selected)
        {
            MonkeyPlayer monkey = unit.GetComponent<MonkeyPlayer>();
            if (monkey != null)
            {
                monkey.SetHighlight(selected);
                monkey.isSelected = selected;
            }

            MonkeyKingPlayer king = unit.GetComponent<MonkeyKingPlayer>();
            if (king != null)
            {
                king.SetHighlight(selected);
                king.isSelected = selected;
            }
        }

        /// <summary>
        /// Sorts the right-clicked object into rock, tree bananas, tree trunk or enemy. Anything
        /// else leaves all of them unset, which makes the order a plain move.
        /// </summary>
        private void ReadTarget(GameObject hitObject)
        {
            stone = hitObject.GetComponentInParent<StoneManager>();
            normalTreeHit = null;
            redTreeHit = null;
            silverTreeHit = null;
            enemy = null;

            pick = hitObject.GetComponent<BananaManager>() != null
                || hitObject.GetComponent<RedBananaManager>() != null
                || hitObject.GetComponent<SilverBananaManager>() != null;
            chop = hitObject.GetComponent<WoodManager>() != null
                || hitObject.GetComponent<RedTreeWoodManager>() != null
                || hitObject.GetComponent<SilverTreeWoodManager>() != null;

            if (stone != null)
                return;

            // The kind of the banana or wood script decides the kind of tree
            if (hitObject.GetComponent<BananaManager>() != null || hitObject.GetComponent<WoodManager>() != null)
                normalTreeHit = hitObject.GetComponentInParent<BananaTreeManager>();
            else if (hitObject.GetComponent<RedBananaManager>() != null || hitObject.GetComponent<RedTreeWoodManager>() != null)
                redTreeHit = hitObject.GetComponentInParent<RedBananaTreeManager>();
            else if (hitObject.GetComponent<SilverBananaManager>() != null || hitObject.GetComponent<SilverTreeWoodManager>() != null)
                silverTreeHit = hitObject.GetComponentInParent<SilverBananaTreeManager>();

            if (pick || chop)
                return;

            // Dinos, monkeys of other clients and cages (the own team's cage frees its king)
            DinoPlayer dino = hitObject.GetComponentInParent<DinoPlayer>();
            MonkeyPlayer monkey = hitObject.GetComponentInParent<MonkeyPlayer>();
            CageManager cage = hitObject.GetComponentInParent<CageManager>();
            if (dino != null)
                enemy = dino.transform;
            else if (monkey != null && !IsOwnedLocally(monkey.gameObject))
                enemy = monkey.transform;
            else if (cage != null)
                enemy = cage.transform;
        }

        /// <summary>
        /// Clears the monkey's previous activity and target, then gives it the new one.
        /// </summary>
        private void OrderMonkey(MonkeyPlayer monkey)
        {
            monkey.SmashStones(false);
            monkey.PickBananas(false);
            monkey.ChopTree(false);
            monkey.ThrowBananas(false);
            monkey.CancelActivity();
            monkey.aggroTarget = null;
            // Only the flag of the clicked tree's kind stays set
            monkey.normalTree = normalTreeHit != null;
            monkey.redTree = redTreeHit != null;
            monkey.silverTree = silverTreeHit != null;

            if (stone != null)
            {
                monkey.stoneToWorkOn = stone;
                monkey.SmashStones(true);
            }
            else if (pick)
            {
                if (normalTreeHit != null) monkey.bananaToPick = normalTreeHit;
                if (redTreeHit != null) monkey.redBananaToPick = redTreeHit;
                if (silverTreeHit != null) monkey.silverBananaToPick = silverTreeHit;
                monkey.PickBananas(true);
            }
            else if (chop)
            {
                if (normalTreeHit != null) monkey.treeToChop = normalTreeHit;
                if (redTreeHit != null) monkey.redTreeToChop = redTreeHit;
                if (silverTreeHit != null) monkey.silverTreeToChop = silverTreeHit;
                monkey.ChopTree(true);
            }
            else if (enemy != null)
            {
                monkey.aggroTarget = enemy;
            }
        }

        /// <summary>
        /// Same as OrderMonkey. The king has no aggro target, so an enemy only arms its throw.
        /// </summary>
        private void OrderKing(MonkeyKingPlayer king)
        {
            king.SmashStones(false);
            king.PickBananas(false);
            king.ChopTree(false);
            king.ThrowBananas(false);
            king.CancelActivity();
            king.normalTree = normalTreeHit != null;
            king.redTree = redTreeHit != null;
            king.silverTree = silverTreeHit != null;

            if (stone != null)
            {
                king.stoneToWorkOn = stone;
                king.SmashStones(true);
            }
            else if (pick)
            {
                if (normalTreeHit != null) king.bananaToPick = normalTreeHit;
                if (redTreeHit != null) king.redBananaToPick = redTreeHit;
                if (silverTreeHit != null) king.silverBananaToPick = silverTreeHit;
                king.PickBananas(true);
            }
            else if (chop)
            {
                if (normalTreeHit != null) king.treeToChop = normalTreeHit;
                if (redTreeHit != null) king.redTreeToChop = redTreeHit;
                if (silverTreeHit != null) king.silverTreeToChop = silverTreeHit;
                king.ChopTree(true);
            }
            else if (enemy != null)
            {
                king.ThrowBananas(true);
            }
        }
    }
}
