/*
 * Bobs the object around its Start position, adding amplitude × sin(π × frequency × time) on x or
 * y; with frequency 1 a full swing takes two seconds.
 */
using UnityEngine;

public class Floater : MonoBehaviour
{
    public float amplitude = 0.5f;
    public float frequency = 1f;
    public bool horizontal = true;
    public Vector3 posOffset = new Vector3();
    private Vector3 tempPos = new Vector3();

    void Start()
    {
        posOffset = transform.position;
    }

    void Update()
    {
        tempPos = posOffset;

        if(horizontal)
            tempPos.x += Mathf.Sin(Time.fixedTime * Mathf.PI * frequency) * amplitude;
        else
            tempPos.y += Mathf.Sin(Time.fixedTime * Mathf.PI * frequency) * amplitude;
    

        transform.position = tempPos;


    }
}
