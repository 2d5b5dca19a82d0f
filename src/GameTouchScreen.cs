/*
 * Spawns a pooled touch effect at the world point where a single-finger touch ends, and lets other
 * code spawn a button effect at a given position. The first instance to run Start becomes the
 * static Instance and survives scene loads. Any later instance destroys its own GameObject.
 */
using PathologicalGames;
using UnityEngine;

public class GameTouchScreen : MonoBehaviour
{
    [SerializeField] private GameObject _touchFXPool;
    [SerializeField] private GameObject _touchFXPrefab;
    [SerializeField] private GameObject _buttonTouchFXPrefab;
    [SerializeField] private SpawnPool _spawnPool;

    public static GameTouchScreen Instance { get; private set; }
    private Camera _camera;

    private Vector3 position;

    // Start is called before the first frame update
    void Start()
    {
        // The surviving copy is chosen in Start, so Instance stays null until the first Start has
        // run.
        if (Instance)
            Destroy(gameObject);
        else
        {
            Instance = this;
            _touchFXPool.SetActive(true);
            position = new Vector3(0, 0, 0);
            DontDestroyOnLoad(gameObject);
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (Input.touchCount == 1) // user is touching
        {
            // The camera is looked up lazily and again whenever the cached one is gone, because
            // this object outlives scene loads.
            if (_camera == null)
                _camera = Camera.main;

            if (_camera == null)
                return;

            if (Input.GetTouch(0).phase == TouchPhase.Ended)
            {
                Vector2 touchPosition = Input.GetTouch(0).position;
                Vector3 worldPosition = _camera.ScreenToWorldPoint(touchPosition);
                if (_spawnPool != null && _touchFXPrefab != null)
                {
                    // This local hides the serialized pool-root field of the same name and holds
                    // only the spawned effect's transform.
                    Transform _touchFXPool = _spawnPool.Spawn(_touchFXPrefab, worldPosition, Quaternion.identity);
                    if (_touchFXPool != null)
                        _touchFXPool.gameObject.SetActive(true);
                }
            }
        }
    }

    public void ShowButtonFX(Vector3 pos)
    {
        if (_buttonTouchFXPrefab != null)
        {
            _spawnPool.Spawn(_buttonTouchFXPrefab, pos, Quaternion.identity);
        }
    }

}
