/*
 * HUDButton subclasses _Button and adds no members of its own.
 */
using UnityEngine;
using Pelravo.Gaming.Engine;

public class HUDButton : _Button
{

}
