/*
 * Supplies the number a car reports to CheckPoint on entering this trigger.
 */
using UnityEngine.UI;
using UnityEngine;

public class CheckpointTrigger : MonoBehaviour
{
    public string checkpointId;
    public int val;
}
