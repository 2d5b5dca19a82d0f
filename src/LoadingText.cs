/*
 * Cycles a TextMeshPro text through a list of strings on real time, so it keeps changing while
 * Time.timeScale is zero. After a start delay it shows each string for _changeTextDelay seconds,
 * then starts over with the delay again.
 */
using System.Collections;
using TMPro;
using UnityEngine;

[RequireComponent(typeof(TMP_Text))]
public class LoadingText : MonoBehaviour
{
    [SerializeField] private string [] _arrayString;
    [SerializeField] private float _startDelay = .5f;
    [SerializeField] private float _changeTextDelay = .5f;

    private TMP_Text _text;
    private bool _started;

    private void OnEnable()
    {
        // The first enable comes before Start, so Start starts the loop instead.
        if (_started)
        {
            Loading();
        }
    }

    private void OnDisable()
    {
        StopCoroutine(OnLoading());
    }

    private void Awake()
    {        
        _text = GetComponent<TMP_Text>();
    }

    void Start()
    {
        _started = true;
        Loading();
    }

    void Loading()
    {
        StartCoroutine(OnLoading());
    }

    IEnumerator OnLoading()
    {
        yield return new WaitForSecondsRealtime(_startDelay);
        for (int i = 0; i < _arrayString.Length; i++)
        {
            _text.text = _arrayString[i];
            yield return new WaitForSecondsRealtime(_changeTextDelay);
        }
        // After the last string the routine starts a fresh copy of itself and waits on it, which
        // repeats the cycle. With an empty array it only waits out the start delay between
        // restarts.
        yield return StartCoroutine(OnLoading());
    }
}
