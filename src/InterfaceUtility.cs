/*
 * Finds the scene object named InterfaceUtility, or creates it and marks it to survive scene
 * loads, so callers share one persistent parent object.
 */
using UnityEngine;

public class InterfaceUtility : MonoBehaviour
{
    public static GameObject GetInterfaceUtilityParent()
    {
        GameObject interfaceUtilityObject = GameObject.Find("InterfaceUtility");

        if (interfaceUtilityObject == null)
        {
            interfaceUtilityObject = new GameObject("InterfaceUtility");
            DontDestroyOnLoad(interfaceUtilityObject);
        }

        return interfaceUtilityObject;
    }
}
