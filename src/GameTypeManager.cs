/*
 * Declares an empty class with no fields or methods.
 */
using solrezo.model;
using Solrezo.DK.UI;
using UnityEngine;
using solrezo;
using solrezo.DataManager;

public class GameTypeManager
{
	
}
