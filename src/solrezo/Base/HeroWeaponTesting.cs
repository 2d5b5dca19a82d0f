/*
 * Equips the assigned EquipAsset once at start through the HeroWeaponManager on the same object.
 * Afterwards it removes only this component, leaving the GameObject and the manager in place.
 */
using Solrezo.DK.Hero;
using UnityEngine;

namespace Solrezo.Base
{
    [RequireComponent(typeof(HeroWeaponManager))]
    public class HeroWeaponTesting : MonoBehaviour
    {
        public Solrezo.DK.Hero.EquipAsset _asset;
        private HeroWeaponManager _weaponManager;
        
        private void Awake()
        {
            // RequireComponent makes Unity add the manager together with this component, so the
            // lookup finds one.
            _weaponManager = GetComponent<HeroWeaponManager>();
            
        }
        
        private void Start()
        {
            if (_asset != null && _weaponManager != null)
            {
                _weaponManager.Equip(_asset);
            }
            Destroy(this);
        }
    }
}
