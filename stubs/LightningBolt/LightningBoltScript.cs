// Stand-in for DigitalRuby.LightningBolt: the bolt component's two end objects; no bolt is drawn.
using UnityEngine;

namespace DigitalRuby.LightningBolt
{
    public class LightningBoltScript : MonoBehaviour
    {
        public GameObject StartObject;
        public GameObject EndObject;
    }
}
