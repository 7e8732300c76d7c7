/*
 * Owns the player's attribute and power-up providers. Reset replaces both with fresh, reset
 * instances, while SoftReset keeps them, clearing attribute listeners first, and relies on Reset
 * having already run.
 */
using UnityEngine;

public class PlayerUpgradeProvider 
{
    public AttributeProvider attributeProvider;
    public PowerUpProvider powerUpsProvider;

    public PlayerUpgradeProvider()
    {
        Reset();
    }

    public void Reset()
    {
        attributeProvider = new AttributeProvider();
        attributeProvider.Reset();
        
        powerUpsProvider = new PowerUpProvider();
        powerUpsProvider.Reset();
    }

    public void SoftReset()
    {
        attributeProvider.ClearListeners();
        attributeProvider.SoftReset();
        powerUpsProvider.SoftReset();
    }

}
