/*
 * Declares an empty MonoBehaviour that adds no fields or behaviour.
 */
using StaticData;
using UnityEngine;
using UnityEngine.UI;
using UserData;
using utils;

class GarbageView : MonoBehaviour
{
}
