using UnityEngine;

namespace speedometer
{
    /// <summary>
    /// Sits on child 0 of the dashboard model and keeps it on the layer of the radio it belongs to.
    /// speedometer.Update hands it the radio's pickupable p on every frame.
    /// </summary>
    public class layerScript : MonoBehaviour
    {
        public pickupable p;

        public void Update()
        {
            this.gameObject.layer = p.gameObject.layer;
        }
    }
}
