/*
 * Drives a loading cover that is kept across scene loads, with a translated loading label and a
 * random tip, and plays its show or hide animation on request. Hiding starts a timed coroutine
 * that clears the tip and then deactivates the object, and showing cancels that coroutine.
 */
using System.Collections;
using System.Collections.Generic;
using solrezo.DataManager;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class CoverSceneController : MonoBehaviour {

	#region Fields
	private Animator _anim;
	float maxProgress = 1f;
	
	string[] listNotesText = { "" };

    #endregion

    // Use this for initialization
    void Start ()
    {
        _anim = gameObject.GetComponent<Animator>();
        DontDestroyOnLoad(gameObject);
        if (lblLoading != null)
        {
            lblLoading.text = Lang.getInstance().getString("Loading");
        }
    }

    private const string SHOW_ANIM = "ShowPopupCover";
    private const string HIDE_ANIM = "HidePopupCover";

    [SerializeField] private TextMeshProUGUI lblNotes;
    [SerializeField] private TextMeshProUGUI lblLoading;

    private void OnEnable()
    {
        // Set again on each enable so the canvas uses whichever camera is main at that moment.
        gameObject.GetComponent<Canvas>().worldCamera = Camera.main;
        if (lblNotes != null)
        {
            lblNotes.text = GameConstant.tipText[Random.Range(0, GameConstant.tipText.Length)];    
        }
    }

    public void ShowCoverScene(bool show)
    {
        if (_anim == null)
        {
            _anim = gameObject.GetComponent<Animator>();
        }
        
        if (_anim == null)
        {
            return;
        }
        
        if (show)
        {
            // Stops a pending HideCoverPopup so it cannot deactivate the cover after it is shown
            // again.
            StopAllCoroutines();
            _anim.Play(SHOW_ANIM);
            return;
        }
        
        _anim.Play(HIDE_ANIM);
        StartCoroutine(HideCoverPopup());
    }

    private IEnumerator HideCoverPopup()
    {
        // The tip is cleared 0.25 s in and the object is deactivated at 0.75 s.
        yield return new WaitForSeconds(0.25f);
        if (lblNotes != null)
        {
            lblNotes.text = "";
        }
        yield return new WaitForSeconds(0.5f);
        gameObject.SetActive(false);
    }
}
