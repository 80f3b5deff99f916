using UnityEngine;
using System;

public enum VCOutOfLivesPurchaseStatus { kPurchaseSuccessful, kPurchaseFailed }

public class VCOutOfLivesController : MonoBehaviour
{
}
