using UnityEngine;
using UnityEngine.UI;

namespace solrezo.BaseController
{
    /// <summary>
    /// One shop slot: the store product it sells, what it gives and its price.
    /// </summary>
    public class ItemIAPController : MonoBehaviour
    {
        public string ProductID;
        public Text lblAmount;
        public Text lblMoney;
    }
}
