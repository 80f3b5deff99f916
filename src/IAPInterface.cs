using UnityEngine;
using System;

public enum IAPProductType { kIAPProductPowerup, kIAPProductPaywall }

public class IAPInterface : MonoBehaviour
{
}
