/*
 * Fades a UI text's alpha up and down using unscaled time, so it keeps blinking while the game is
 * slowed.
 */
using UnityEngine;
using UnityEngine.UI;


public class Blink : MonoBehaviour 
{
    public float min;
    public float speed = 1f;
    public Text text;

    void Start()
    {
        
    }

    void Update()
    {
        Color32 color = text.color;
        // Alpha runs between min and 1. PingPong spans 0 to (1 - min)/speed; multiplying by speed
        // gives 0 to 1 - min, then min is added. With min 0.2, alpha cycles from 51 to 255.
        color.a = (byte) ((Mathf.PingPong(Time.unscaledTime, (1f - min)/ speed) * speed + min) * 255f);
        text.color = color;
    }
}
