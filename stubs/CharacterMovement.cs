/*
 * Stand-in for the CharacterMovement component of the character movement plug-in: kinematic
 * motion over flat ground at y = 0, with gravity, acceleration, friction and turning.
 */
using UnityEngine;

public class CharacterMovement : MonoBehaviour
{
    public Vector3 velocity;
    public bool detectGround = true;
    public float gravity = 9.81f;
    public float maxMoveSpeed = 8;

    public bool isGrounded { get { return detectGround && transform.position.y <= 0.0001f; } }
    public float forwardSpeed { get { return Vector3.Dot(velocity, transform.forward); } }

    /// <summary>One step: horizontal speed goes toward the desired velocity (or slows by friction), gravity pulls, and the ground stops the fall.</summary>
    public void Move(Vector3 desiredVelocity, float acceleration, float friction)
    {
        Vector3 planar = new Vector3(velocity.x, 0, velocity.z);
        Vector3 desired = Vector3.ClampMagnitude(new Vector3(desiredVelocity.x, 0, desiredVelocity.z), maxMoveSpeed);
        planar = desired.sqrMagnitude > 0 ? Vector3.MoveTowards(planar, desired, acceleration * Time.deltaTime) : planar * Mathf.Max(0, 1 - friction * Time.deltaTime);
        velocity = new Vector3(planar.x, isGrounded && velocity.y <= 0 ? 0 : velocity.y - gravity * Time.deltaTime, planar.z);
        Vector3 p = transform.position + velocity * Time.deltaTime;
        if (detectGround && p.y <= 0)
        {
            p.y = 0;
            velocity.y = 0;
        }
        transform.position = p;
    }

    public void ApplyVerticalImpulse(float impulse) { velocity.y = impulse; }

    public void ApplyForce(Vector3 force, ForceMode mode) { velocity += force * Time.deltaTime; }

    public void Rotate(Vector3 direction, float angularSpeed)
    {
        direction.y = 0;
        if (direction.sqrMagnitude > 0.0001f)
            transform.rotation = Quaternion.RotateTowards(transform.rotation, Quaternion.LookRotation(direction), angularSpeed * Time.deltaTime);
    }
}
