/*
 * Builds and plays the raid reward screen. Show fills a grid with one cell per reward in a fixed
 * order: coin, gem, each recipe, then each material. It reuses pooled RaidRewardCell instances
 * before instantiating new ones from the prefab, and every cell starts with its content hidden. A
 * coroutine then hands each cell in grid order to the RaidRewardShower, waits for the fly-in to
 * finish, reveals the cell's content and finally hides the popup.
 */
using System.Collections.Generic;
using UnityEngine;
using solrezo.model;
using System.Collections;
using solrezo.DataManager;

namespace Solrezo.DK.UI
{
    public class PopupRaid : MonoBehaviour
    {
        private Animator _anim;
        [SerializeField] private Transform _rewardGrid;
        [SerializeField] private RaidRewardCell _raidRewardPrefab;
        [SerializeField] private RaidRewardShower _raidRewardPresenter;
        /// <summary>
        /// Delay in seconds before the first reward is presented.
        /// </summary>
        [SerializeField] private float _burningDuration = 4f;

        /// <summary>
        /// Cells shown in the current call, in display order; the presentation coroutine walks this
        /// list.
        /// </summary>
        [SerializeField] private List<RaidRewardCell> _rewardGridChilds = new List<RaidRewardCell>();
        /// <summary>
        /// Pool of every cell this popup created; any cell whose IsUsed is false can take a new
        /// reward.
        /// </summary>
        private List<RaidRewardCell> _rewardCells = new List<RaidRewardCell>();

        /// <summary>
        /// False while a presentation runs, and true once every reward has been revealed.
        /// </summary>
        private bool _isDone = true;
        private void Awake()
        {
            _anim = GetComponent<Animator>();
        }

        public void Show(List<BonusRecipe> recipes, List<BonusMaterial> materials, int coin, int gem)
        {
            _isDone = false;

            // Resetting hides every pooled cell and clears its used flag, so each Find below can
            // hand it out again.
            ResetAllCell();
            _rewardGridChilds.Clear();

            // Counts displayed rewards: coin 100, gem 0, two recipes and one material give 4.
            int amount = 0;

            //Coin
            if (coin > 0)
            {
                // Takes the first pooled cell not yet used; Show(true) marks it used, so the next
                // Find moves on.
                RaidRewardCell cell = _rewardCells.Find(c =>
                {
                    return !c.IsUsed();
                });

                if (cell != null)
                {
                    cell.SetData(false, coin);
                    cell.ShowAllUI(false);
                    // Moving each cell to the last sibling keeps grid order equal to the order
                    // rewards are added, reused cells included.
                    cell.transform.SetAsLastSibling();
                    _rewardGridChilds.Add(cell);
                    cell.Show(true);
                }
                else
                {
                    // With no free cell, a new one is created under the grid and added to the pool
                    // for later calls.
                    var go = Instantiate(_raidRewardPrefab.gameObject, _rewardGrid);

                    var coinSc = go.GetComponent<RaidRewardCell>();
                    coinSc.SetData(false, coin);
                    coinSc.transform.SetAsLastSibling();
                    _rewardGridChilds.Add(coinSc);
                    coinSc.ShowAllUI(false);
                    coinSc.Show(true);
                    _rewardCells.Add(coinSc);
                }

                amount++;
            }

            //Gem
            if (gem > 0)
            {
                RaidRewardCell cell = _rewardCells.Find(c =>
                {
                    return !c.IsUsed();
                });

                if (cell != null)
                {
                    cell.SetData(true, gem);
                    cell.ShowAllUI(false);
                    cell.transform.SetAsLastSibling();
                    _rewardGridChilds.Add(cell);
                    cell.Show(true);
                }
                else
                {
                    var go = Instantiate(_raidRewardPrefab.gameObject, _rewardGrid);

                    var gemSc = go.GetComponent<RaidRewardCell>();
                    gemSc.SetData(true, gem);
                    gemSc.transform.SetAsLastSibling();
                    _rewardGridChilds.Add(gemSc);
                    gemSc.ShowAllUI(false);
                    gemSc.Show(true);
                    _rewardCells.Add(gemSc);
                }

                amount++;
            }

            //BonusRecipe
            for (int i = 0; i < recipes.Count; i++)
            {
                RaidRewardCell cell = _rewardCells.Find(c =>
                {
                    return !c.IsUsed();
                });

                if (cell != null)
                {
                    cell.SetData(recipes[i]);
                    cell.transform.SetAsLastSibling();
                    _rewardGridChilds.Add(cell);
                    cell.ShowAllUI(false);
                    cell.Show(true);
                }
                else
                {
                    var go = Instantiate(_raidRewardPrefab.gameObject, _rewardGrid);
                    var recipeSc = go.GetComponent<RaidRewardCell>();
                    recipeSc.SetData(recipes[i]);
                    recipeSc.transform.SetAsLastSibling();
                    _rewardGridChilds.Add(recipeSc);
                    recipeSc.ShowAllUI(false);
                    recipeSc.Show(true);
                    _rewardCells.Add(recipeSc);
                }

                amount++;
            }

            //BonusMaterial
            for (int i = 0; i < materials.Count; i++)
            {
                RaidRewardCell cell = _rewardCells.Find(c =>
                {
                    return !c.IsUsed();
                });

                if (cell != null)
                {
                    cell.SetData(materials[i]);
                    cell.transform.SetAsLastSibling();
                    _rewardGridChilds.Add(cell);
                    cell.ShowAllUI(false);
                    cell.Show(true);
                }
                else
                {
                    var go = Instantiate(_raidRewardPrefab.gameObject, _rewardGrid);
                    var materialSc = go.GetComponent<RaidRewardCell>();
                    materialSc.SetData(materials[i]);
                    materialSc.transform.SetAsLastSibling();
                    _rewardGridChilds.Add(materialSc);
                    materialSc.ShowAllUI(false);
                    materialSc.Show(true);
                    _rewardCells.Add(materialSc);
                }

                amount++;
            }

            // Hidden cells left over from a larger earlier call are removed from the pool list;
            // they remain in the grid but are no longer reused.
            _rewardCells.RemoveAll(c =>
            {
                return !c.gameObject.activeSelf;
            });

            Show(true);
            StartCoroutine(DoRewardPresentation(amount));
        }

        public void Show(bool show)
        {
            if (gameObject.activeSelf != show)
            {
                gameObject.SetActive(show);
            }
        }

        /// <summary>
        /// Waiting on IsBusy runs presentations one at a time, each followed by a 0.5 s pause. The
        /// popup closes 1 s after the last cell is revealed.
        /// </summary>
        IEnumerator DoRewardPresentation(int amount)
        {
            yield return new WaitForSeconds(_burningDuration);

            foreach (var child in _rewardGridChilds)
            {
                _raidRewardPresenter.ShowReward(child);

                yield return new WaitUntil(() =>
                {
                    return !_raidRewardPresenter.IsBusy();
                });

                yield return new WaitForSeconds(0.5f);

                child.GetComponent<RaidRewardCell>().ShowAllUI(true);
            }

            _isDone = true;

            yield return new WaitForSeconds(1f);

            Show(false);
        }

        private void ResetAllCell()
        {
            for (int i = 0; i < _rewardCells.Count; i++)
            {
                _rewardCells[i].Reset();
            }
        }
    }
}
