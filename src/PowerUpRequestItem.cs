/*
 * A shop entry for one power-up; BuyThis only sets bought and does not call purchaseCallback.
 */
using System;
using UnityEngine;

public class PowerUpRequestItem 
{
    public string name;
    public string description;
    public bool bought;
    public string displayBoxName;
    public Action<PowerUpRequestItem> purchaseCallback;
    public PowerUpRequestItem()
    {
    }

    public void BuyThis()
    {
        bought = true;
    }

}
