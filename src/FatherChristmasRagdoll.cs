/*
 * AddForce records every bone's local pose and then pushes each bone level and away from the
 * player. The get-up methods ease the bones back toward that recorded pose. Both get-up variants
 * do the same thing, and each call moves the bones only part of the way, so they are called frame
 * after frame. SetKinematic switches all bones at once.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>The bone bodies of Father Christmas, knocked away from the player and stood up again.</summary>
public class FatherChristmasRagdoll : MonoBehaviour
{
    public List<Rigidbody> bones = new List<Rigidbody>();
    public float force = 400f;
    public float getUpSpeed = 5f;

    private List<Vector3> poseBeforeFall = new List<Vector3>();
    private List<Quaternion> rotationBeforeFall = new List<Quaternion>();

    public void SetKinematic(bool isKinematic)
    {
        for (int i = 0; i < bones.Count; i++)
        {
            bones[i].isKinematic = isKinematic;
        }
    }

    public void AddForce()
    {
        // Clearing first means each fall records a fresh pose, and the get-up returns to the pose
        // from the latest push only.
        poseBeforeFall.Clear();
        rotationBeforeFall.Clear();
        for (int i = 0; i < bones.Count; i++)
        {
            poseBeforeFall.Add(bones[i].transform.localPosition);
            rotationBeforeFall.Add(bones[i].transform.localRotation);
            Vector3 away = bones[i].transform.position - PlayerController.instance.transform.position;
            away.y = 0;
            bones[i].AddForce(away.normalized * force);
        }
    }

    public void GetUpFromFace_RagdollToAnimation()
    {
        MoveBonesToPose();
    }

    public void GetUpFromBack_RagdollToAnimation()
    {
        MoveBonesToPose();
    }

    private void MoveBonesToPose()
    {
        // Loops over the recorded poses, so nothing moves before the first AddForce.
        for (int i = 0; i < poseBeforeFall.Count; i++)
        {
            Transform bone = bones[i].transform;
            // Each call closes deltaTime × getUpSpeed of the remaining gap: with a delta time of
            // 0.02 that is 0.1, a tenth per call.
            bone.localPosition = Vector3.Lerp(bone.localPosition, poseBeforeFall[i], Time.deltaTime * getUpSpeed);
            bone.localRotation = Quaternion.Lerp(bone.localRotation, rotationBeforeFall[i], Time.deltaTime * getUpSpeed);
        }
    }
}
