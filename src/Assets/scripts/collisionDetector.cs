using UnityEngine;

//Этот скрипт висит и на самом игроке, т.к. при столкновении ему тоже нужны отнимания прочности, наносимые файлом participant, который так же висит на самом игроке.
//При этом collisionDetector дочерний относительно participant, по-этому именно participant создаёт этот объект, и направляет некоторые данные в него, чтобы он взаимодействовал с ним.

public class collisionDetector : MonoBehaviour
{

    private participant part; //участник движения, который содержит всю логику.
    private float hitThreshold; //Это дублирует hitThreshold в participant.
    private bool OUT; //То же самое, что и в participant.

    private bool firstEnter;

    /// <summary>
    /// Must run before any collision, because part is used without a check in OnCollisionEnter. The
    /// threshold and OUT are copied, so later changes in participant do not reach here.
    /// </summary>
    public void assignVars(participant iParticipant, float iHitThreshold, bool iOUT)
    {
        part = iParticipant;
        hitThreshold = iHitThreshold;
        OUT = iOUT;
    }

    void Start()
    {
        firstEnter = true;

    }

    #region col
    private void OnCollisionEnter(Collision collision)
    {
        if (OUT)
        {
            Debug.Log("Entered collision with " + collision.collider.gameObject.name);
        }
        // After each exit, the first contact with an object not tagged movingCar is skipped
        // without damage. Hits with movingCar objects always go to the threshold check.
        if (collision.gameObject.tag != "movingCar" && firstEnter)
        {
            if (OUT)
            {
                Debug.Log("It's the first collision with " + collision.collider.gameObject.name);
            }
            firstEnter = false;
        }
        else
        {
            float impact = collision.relativeVelocity.magnitude;
            if (impact > hitThreshold)
                part.harm();

            if (OUT)
                Debug.Log(this.gameObject.name + ": col with " + collision.collider.gameObject + ": " + impact);
        }



    }

    private void OnCollisionExit(Collision collision)
    {
        // Any exit re-arms the skip, whatever object was left.
        firstEnter = true;
    }
    #endregion

    
    
}
