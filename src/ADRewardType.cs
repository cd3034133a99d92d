/*
 * Lists the kinds of reward an ad can grant: diamonds, energy or super energy.
 */
using UnityEngine;
using UnityEngine.Purchasing;
using GoogleMobileAds.Api;

public enum ADRewardType
{
    Diamond,
    Energy,
    SuperEnergy
}
