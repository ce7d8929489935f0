// Stand-ins for the UltimateJoystick asset (axes the host sets) and the SCC car assets:
// SCC_Drivetrain turns its inputs plainly into motion of the car's Rigidbody, SCC_Audio is silent.
using UnityEngine;

public class UltimateJoystick : MonoBehaviour
{
    public float horizontal, vertical;
    public float GetHorizontalAxis() => horizontal;
    public float GetVerticalAxis() => vertical;
}

[RequireComponent(typeof(Rigidbody))]
public class SCC_Drivetrain : MonoBehaviour
{
    public float inputGas, inputBrake, inputSteering, inputHandbrake;
    public float acceleration = 8, maxSpeed = 20, turnRate = 60;

    void FixedUpdate()
    {
        var body = GetComponent<Rigidbody>();
        if (body.isKinematic) return;
        float dt = Time.fixedDeltaTime;
        float speed = Vector3.Dot(body.velocity, transform.forward);
        speed += (inputGas - inputBrake) * acceleration * dt;
        if (inputHandbrake > 0 || (inputGas == 0 && inputBrake == 0)) speed *= 1 - Mathf.Clamp01((inputHandbrake * 4 + 0.5f) * dt);
        speed = Mathf.Clamp(speed, -maxSpeed / 2, maxSpeed);
        if (inputGas == 0 && Mathf.Abs(speed) < 0.1f) speed = 0;
        transform.eulerAngles += new Vector3(0, inputSteering * turnRate * dt * Mathf.Clamp(speed / 5, -1, 1), 0);
        body.velocity = transform.forward * speed + Vector3.up * body.velocity.y;
    }
}

public class SCC_Audio : MonoBehaviour { }
