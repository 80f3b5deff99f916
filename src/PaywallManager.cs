using UnityEngine;
using System;
using System.Collections.Generic;

public enum PaywallType { }
public enum PaywallParam { kPaywallParamAfterLevel, kPaywallParamIsEnabled, kPaywallParamStatus, kPaywallParamFrndsDetails, kPaywallParamImage, kPaywallParamProductID, kPaywallParamQuestLevels, kPaywallParamVirtualPrice }

public class PaywallManager
{
}
