/*
 * LoveIt closes the prompt and asks the UI manager to rate, while any other close records a
 * decline.
 */
using UnityEngine;

public class PreRateRoot : BasePopRoot
{

    public void LoveIt()
    {
        base.Close();
        MonoSingleton<GameManager>.Instance.uiManager.Rate();
    }

    public override void Close()
    {
        base.Close();
        MonoSingleton<GameManager>.Instance.uiManager.RateNotReally();
    }
    

}
