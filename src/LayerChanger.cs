/*
 * Puts the object back on layer 0 on every physics tick.
 */
using UnityEngine;

namespace SVoidBarnacle
{
    class LayerChanger : MonoBehaviour
    {
        void FixedUpdate()
        {
            if (base.gameObject && base.gameObject.layer != 0)
            {
                base.gameObject.layer = 0;
            }
        }
    }
}
