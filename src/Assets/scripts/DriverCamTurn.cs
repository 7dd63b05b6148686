using UnityEngine;
using UnityEngine.EventSystems;

public class DriverCamTurn : MonoBehaviour
{
    /// <summary>
    /// Отвечает за скорость поворота камеры по горизонтали
    /// </summary>
    public float xSpeed = 0.5f;

    /// <summary>
    /// Отвечает за скорость поворота камеры по вертикали
    /// </summary>
    public float ySpeed = 0.5f;

    /// <summary>
    /// Ограничение камеры сверху
    /// </summary>
    public float maxCameraY = 0.088f;

    /// <summary>
    /// Ограничение камеры снизу
    /// </summary>
    public float minCameraY = -0.122f;

    /// <summary>
    /// Ограничение камеры справа
    /// </summary>
    public float maxCameraX = 0.61f;

    /// <summary>
    /// Ограничение камеры слева
    /// </summary>
    public float minCameraX = -0.67f;

    /// <summary>
    /// Отвечает за скорость возвращения камеры в исходное положение
    /// </summary>
    public float returnSpeed = 2f;

    Vector2 start;
    Vector2 now;
    Quaternion cam;
    PointerEventData p2;
    bool isPanning;

    void Start()
    {

    }

    void Update()
    {
        if (isPanning)
        {
            // Offset from the press point, so the view angle follows the total drag distance, not
            // per-frame mouse motion.
            now = Input.mousePosition - (Vector3)start; //Движение мышью

            cam = transform.localRotation; 

            //Камера вверх/вниз:
            cam.x = now.y / Screen.height * -ySpeed;
            
            // Limits apply to raw quaternion components, not degrees; w keeps the value read from
            // the current rotation.
            if (cam.x > maxCameraY)
                cam.x = maxCameraY;
            else if (cam.x < minCameraY)
                cam.x = minCameraY;

            //Камера влево/вправо:
            cam.y = now.x / Screen.width * -xSpeed;
            
            if (cam.y > maxCameraX)
                cam.y = maxCameraX;
            else if (cam.y < minCameraX)
                cam.y = minCameraX;

            //Поворот вокруг оси Z:
            cam.z = now.y / Screen.height * ySpeed * -cam.x;

            transform.localRotation = cam;
        }
        else
        {
            cam = transform.localRotation; //Временно сохраняет переменную в cam
            // Each frame divides x, y and z by returnSpeed. With 2 they halve every frame, so the
            // return takes a number of frames, not seconds. returnSpeed must be above 1 for the
            // view to come back.
            cam.x *= 1 / returnSpeed; 
            cam.y *= 1 / returnSpeed;
            cam.z *= 1 / returnSpeed;
            //создаёт возрват в исходное положение
            transform.localRotation = cam; 
        }
    }

    /// <summary>
    /// Records the press point that Update measures the drag from.
    /// </summary>
    public void Begin()
    {
        isPanning = true;
        start = Input.mousePosition;
    }

    public void End()
    {
        isPanning = false;
    }
}
