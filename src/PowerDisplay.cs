using UnityEngine;

namespace Transfer
{
    /// <summary>
    /// Shows the sprite of a power, indexed by the Power value.
    /// </summary>
    public class PowerDisplay : MonoBehaviour
    {
        public Sprite[] powerSprites;

        public void DisplayPower(Power power)
        {
            GetComponent<SpriteRenderer>().sprite = powerSprites[(int)power];
        }
    }
}
