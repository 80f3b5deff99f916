/*
 * Sends a GET request for mBaseURL plus mURLAndParam and reports progress to an optional listener.
 * The listener gets startCommunication as the request starts, then either errorCommunication with
 * the error text or, once the JSON body has replaced mResponse, endCommunication.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using MiniJSON;

namespace Zalretra.ServerCommunicator {
public interface IServerCommunicator
{
	void startCommunication();
	void errorCommunication(string error);
	void endCommunication();
}

public class CIServerCommunicator : MonoBehaviour
{
	public IServerCommunicator mTarget;
	public Dictionary< string, object > mResponse = new Dictionary<string, object>();
	
	public string mURLAndParam = "common.php?message_type=101";
	public string mBaseURL = "http://dev.example/zalretra/clientside_php/";
	public void loadRequest() {
		// Launch the coroutine
		StartCoroutine(startCommunication());
		if(mTarget != null) {
			mTarget.startCommunication();
		}
	}
	
	IEnumerator startCommunication()
	{
	    WWW webRequest = new WWW(mBaseURL+ mURLAndParam);
	    yield return webRequest;
	  
	    // Check for errors
	    if(!string.IsNullOrEmpty(webRequest.error))
		{
			if(mTarget != null) {
				mTarget.errorCommunication(webRequest.error);
			}
	    }
		else
		{
			mResponse.Clear();
			// Use received data
			mResponse = (Dictionary<string, object>)Json.Deserialize (webRequest.text);
			if(mTarget != null) {
				mTarget.endCommunication();
			}
			
		}
	}
}}
