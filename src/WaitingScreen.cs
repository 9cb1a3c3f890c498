/*
 * Adds no members to WindowUI, so it behaves exactly like the base window.
 */
using UnityEngine;
using UnityEngine.UI;

public class WaitingScreen : WindowUI
{
}
