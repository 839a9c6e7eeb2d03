/*
 * Nudges this object by a random offset of up to Amount on x and y, leaving z unchanged, at the
 * lifecycle point chosen by Time. GLOBAL moves the world position; LOCAL moves the position
 * relative to the parent.
 */
using Midelio;
using UnityEngine;

public class RandomizePosition : MonoBehaviour
{
    public ERP_Type Type;
    public ERP_Momentum Time;
    public float Amount = 0.5f;


    void Awake()
    {
        if(Time == ERP_Momentum.AWAKE)
        {
            ApplyRandomPosition();
        }
    }

    void OnEnable()
    {
        // This runs on every enable, so offsets add up across repeated enables.
        if (Time == ERP_Momentum.ONENABLE)
        {
            ApplyRandomPosition();
        }
    }

    void Start()
    {
        if (Time == ERP_Momentum.START)
        {
            ApplyRandomPosition();
        }

    }

    void ApplyRandomPosition()
    {
        var randomX = Random.Range(-Amount, Amount);
        var randomY = Random.Range(-Amount, Amount);

        if (Type == ERP_Type.GLOBAL)
                transform.position = new Vector3(transform.position.x + randomX, transform.position.y + randomY, transform.position.z);

        if (Type == ERP_Type.LOCAL)
            transform.localPosition = new Vector3(transform.localPosition.x + randomX, transform.localPosition.y + randomY, transform.localPosition.z);

    }
}
