using UnityEngine;

/// <summary>The third-person camera, orbiting its target.</summary>
public class CamRotate : MonoBehaviour
{
    public static CamRotate Instance;

    public GameObject target;                                               //相机环绕的目标
    public bool InGetOnCarCamMove;
    public bool InGetOnCarCamMoveDone;

    private void Awake()
    {
        Instance = this;
    }

    /// <summary>Turns the target behind the seated player.</summary>
    public void GetOnCaryMoveCam()
    {
        target.transform.eulerAngles = new Vector3(0, PlayerController.instance.transform.eulerAngles.y, 0);
        InGetOnCarCamMoveDone = true;
    }
}
