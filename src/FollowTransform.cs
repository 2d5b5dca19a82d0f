using UnityEngine;

/// <summary>
/// Calls UpdateLine on the parent's curved line every frame while a target is set.
/// </summary>
public class FollowTransform : MonoBehaviour
{
    [SerializeField] private Transform _target;
    private CurvedLineRenderer line;

    void Awake()
    {

    }
    // Start is called before the first frame update
    void Start()
    {
        line = transform.parent.GetComponent<CurvedLineRenderer>();
        // Snaps to the target once at start; later target moves are not tracked here.
        if (_target == null || transform.position.Equals(_target.position))
            return;

        transform.position = _target.position;
        _target.hasChanged = false;
    }

    // Update is called once per frame
    void Update()
    {
        if (_target == null)
            return;

        if (line != null)
            line.UpdateLine();

    }
}
