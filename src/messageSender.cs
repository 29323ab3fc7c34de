/*
 * Broadcasts the configured method name to targetObject and its children on sendTheMessage.
 */
using System;
using UnityEngine;

[Serializable]
public class messageSender : MonoBehaviour
{
	public GameObject targetObject;

	public string message;

	public virtual void sendTheMessage()
	{
		targetObject.BroadcastMessage(message, SendMessageOptions.DontRequireReceiver);
	}
}
