/*
 * Attaches no behaviour; Start and Update have empty bodies.
 */
using UnityEngine;
using UnityEngine.UI;

public class SkillDescriptionUI : MonoBehaviour {

    void Start ()
    {
	    
	}
	
	void Update ()
    {
	    
	}
}
