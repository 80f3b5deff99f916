using UnityEngine;
using Zalretra.GamePlayer;

/// <summary>
/// TWITTER INTERFACE.
/// This prime 31 interface handles tweet from application.
/// There are options to tweet either by user defined tweets or zalretra defined tweets.
/// This can tweet using native tweet sheet or it can tweet programatically!
/// </summary>
public class TwitterInterface : MonoBehaviour 
{
	////Delegates going to be used from this script for single time////
	////GLOBALS////
	
	
	/// <summary>
	/// The m login completion.
	/// </summary>
	private System.Action<bool> 	m_loginCompletion;

	/// <summary>
	/// The m request did finish event handler.
	/// </summary>
	private System.Action<bool> 	m_requestDidFinishEventHandler;

	/// <summary>
	/// The m request did fail event handler.
	/// </summary>
	private System.Action<bool> 	m_requestDidFailEventHandler;


	/// <summary>
	/// The s global reference.
	/// </summary>
	static TwitterInterface 		s_globalRef = null;
	
	#region Call Back Methods
	
	/// <summary>
	/// Awake this instance.
	/// Initializes twitter.
	/// </summary>
	private void Awake()
	{
		// The last instance to wake replaces the static reference, and SharedInstance then returns
		// it.
		s_globalRef = this;
		
		#region IMPORTANT
		//This are the API keys that Need to be set to allow application to tweet/re-tweet/log-in
		//Can be found on : http://dev.twitter.com
		
		Prime31.TwitterCombo.init("YOUR_TWITTER_CONSUMER_KEY","YOUR_TWITTER_CONSUMER_SECRET");
		#endregion
	}

	/// <summary>
	/// Called when [enable].
	/// </summary>
	private void OnEnable()
	{
		// Handlers are attached only while enabled and removed on disable, so a disabled object
		// receives no Twitter callbacks.
		Prime31.TwitterManager.loginSucceededEvent 				+= loginSucceeded;
		Prime31.TwitterManager.loginFailedEvent					+= loginFailed;
		Prime31.TwitterManager.requestDidFinishEvent 			+= requestDidFinishEvent;
		Prime31.TwitterManager.requestDidFailEvent 				+= requestDidFailEvent;
		Prime31.TwitterManager.tweetSheetCompletedEvent			+= tweetSheetCompletedEvent;
	}
	
	/// <summary>
	/// Called when [disable].
	/// </summary>
	private void OnDisable()
	{
		Prime31.TwitterManager.loginSucceededEvent 				-= loginSucceeded;
		Prime31.TwitterManager.loginFailedEvent					-= loginFailed;
		Prime31.TwitterManager.requestDidFinishEvent 			-= requestDidFinishEvent;
		Prime31.TwitterManager.requestDidFailEvent 				-= requestDidFailEvent;
		Prime31.TwitterManager.tweetSheetCompletedEvent			-= tweetSheetCompletedEvent;
		
	}
	
	#endregion
	
	#region Call Back Methods
	
	
	/// <summary>
	/// Shareds the instance.
	/// </summary>
	/// <returns>The instance.</returns>
	public static TwitterInterface SharedInstance()
	{
		//Handle for multiple instances!
		if(s_globalRef == null)
		{
			// Created lazily under the interface utility parent when no instance exists yet; Awake
			// runs inside AddComponent, so s_globalRef is already set by then.
			GameObject iGameObject			= InterfaceUtility.GetInterfaceUtilityParent();
			GameObject twitterGameObject 	= new GameObject("TwitterInterface");
			twitterGameObject.transform.parent	= iGameObject.transform;
			
			s_globalRef 				= twitterGameObject.AddComponent<TwitterInterface>();
		}
		
		return s_globalRef;
	}
	
	#region Tweeting Methods
	
	
	/// <summary>
	/// Tweet the specified message.
	/// This will do tweeting of plain text.
	/// </summary>
	/// <param name="message">Message.</param>
	public void tweet(string message)
	{
		login( (bool isLoggedIn) =>
		      {
			if( isLoggedIn )
			{
				Prime31.TwitterCombo.postStatusUpdate( message );
				return;
			}
		});
	}
	
	/// <summary>
	/// Tweet the specified message and imageData.
	/// This methods tweets using message and image data!
	/// </summary>
	/// <param name="message">Message.</param>
	/// <param name="imageData">Image data.</param>
	public void tweet(string message, byte[] imageData)
	{
		login( (bool isLoggedIn) =>
		      {
			if( isLoggedIn )
			{
				
				// The image bytes are written to a cache file whose path is passed with the message.
				string imagePath = System.IO.Path.Combine( Application.temporaryCachePath, "TwitterInterfaceImage" );
				System.IO.File.WriteAllBytes( imagePath, imageData );
				Prime31.TwitterCombo.postStatusUpdate( message, imagePath );
				return;
			}
		});
	}
	
	
	/// <summary>
	/// Tweet the specified message, imagepath and completionHandler.
	/// This tweeting is done using image path and message with completionHandler.
	/// </summary>
	/// <param name="message">Message.</param>
	/// <param name="imagepath">Imagepath.</param>
	/// <param name="completionHandler">Completion handler.</param>
	public void tweet(string message, string imagepath, System.Action<bool> completionHandler)
	{
		login( (bool isLoggedIn) =>
		      {
			if( isLoggedIn )
			{
				// One handler is used for both outcomes, receiving true on finish and false on
				// fail; it is not cleared afterwards, so it also fires for later requests.
				m_requestDidFailEventHandler = completionHandler;
				m_requestDidFinishEventHandler = completionHandler;
				Prime31.TwitterCombo.postStatusUpdate( message ,imagepath );
				return;
			}
		});
	}
	#endregion
	
	#region Login
	
	
	/// <summary>
	/// Login the specified loginHandler.
	/// </summary>
	/// <param name="loginHandler">Login handler.</param>
	public void login( System.Action<bool> loginHandler )
	{
		//Login if not logged in!
		if( !Prime31.TwitterCombo.isLoggedIn() )
		{
			// Only the newest handler is kept, so a second login call before the first completes
			// replaces the first handler.
			Prime31.TwitterCombo.showLoginDialog();
			m_loginCompletion = loginHandler;
		}
		else
		{
			// When already logged in, the handler runs at once and synchronously.
			if(loginHandler != null)
			{
				loginHandler(true);
			}
		}
	}
	#endregion
	
	
	/// <summary>
	/// Tweet the specified message using the tweet sheet.
	/// Currently does nothing.
	/// </summary>
	/// <param name="message">Message.</param>
	public void tweetUsingSheet(string message)
	{
	}
	
	
	/// <summary>
	/// Tweet the specified message, path, link and callBack using the tweet sheet.
	/// Currently does nothing.
	/// </summary>
	/// <param name="message">Message.</param>
	/// <param name="path">Path.</param>
	/// <param name="link">Link.</param>
	/// <param name="callBack">Call back.</param>
	public void tweetUsingSheet(string message, string path, string link,System.Action<bool> callBack = null)
	{
	}
	
	#endregion
	
	#region Call Back Methods
	
	
	/// <summary>
	/// Occurs when login succeeded event.
	/// </summary>
	/// <param name="username">Username.</param>
	void loginSucceeded( string username )
	{
		DebugUtility.Log( "Successfully logged in to Twitter: " + username );
		if( m_loginCompletion != null )
		{
			m_loginCompletion( true );
		}
		
		// Cleared after the call so one login result fires the handler only once.
		m_loginCompletion = null;
	}
	
	/// <summary>
	/// Occurs when login failed event.
	/// </summary>
	/// <param name="error">Error.</param>
	void loginFailed( string error )
	{
		DebugUtility.Log( "Twitter login failed: " + error );
		if( m_loginCompletion != null )
		{
			m_loginCompletion( false );
		}
		
		m_loginCompletion = null;
	}

	/// <summary>
	/// Occurs when request did fail event event.
	/// </summary>
	/// <param name="error">Error.</param>
	void requestDidFailEvent( string error )
	{
		DebugUtility.Log( "requestDidFailEvent: " + error );
		if( m_requestDidFailEventHandler != null )
		{
			m_requestDidFailEventHandler( false );
		}
	}

	/// <summary>
	/// Occurs when request did finish event event.
	/// </summary>
	/// <param name="result">Result.</param>
	void requestDidFinishEvent( object result )
	{
		if( result != null )
		{
			DebugUtility.Log( "requestDidFinishEvent" );
			Prime31.Utils.logObject( result );
		}
		
		if( m_requestDidFinishEventHandler != null )
		{
			m_requestDidFinishEventHandler( true );
		}
	}
	
	/// <summary>
	/// Occurs when tweet sheet completed event event.
	/// </summary>
	/// <param name="didSucceed">If set to <c>true</c> did succeed.</param>
	void tweetSheetCompletedEvent( bool didSucceed )
	{
		DebugUtility.Log( "tweetSheetCompletedEvent didSucceed: " + didSucceed );
	}
	#endregion
}
