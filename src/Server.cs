using System;
using UnityEngine;

/// <summary>
/// Relays outcomes to other scripts: each public Fire method synchronously raises exactly one
/// matching event, in order of subscription, and keeps no state beyond the events' handler lists.
/// </summary>
public class Server : MonoBehaviour {
	/// <summary>
	/// Events come in success/failure pairs, and listeners attach with += and should detach with -=
	/// when they are destroyed.
	/// </summary>
	public event Action OnConnectionSuccess;
	public event Action OnConnectionFailure;
	public event Action<string> OnJoinRoomSuccess;
	public event Action OnJoinRoomFailure;
	public event Action<string> OnEnterUserSuccess;
	public event Action OnEnterUserFailure;
	public event Action OnGameStartSuccess;
	public event Action<string> OnGameStartFailure;
	public event Action<string> OnTypingSuccess;
	public event Action OnTypingFailure;
	public event Action<string> OnReadySuccess;
	public event Action OnReadyFailure;
	public event Action<string> OnLeaveSuccess;
	public event Action OnLeaveFailure;
	public event Action<string> OnGameResultSuccess;
	public event Action OnGameResultFailure;
	public event Action<string> OnRematchRequestSuccess;
	public event Action OnRematchRequestFailure;
	public event Action OnRematchAcceptedSuccess;
	public event Action OnRematchAcceptedFailure;
	public event Action OnRematchDeclineSuccess;
	public event Action OnRematchDeclineFailure;

	/// <summary>
	/// Each Fire method invokes its event directly, so at least one handler must be subscribed
	/// first; an event with no handlers is null and raising it throws NullReferenceException.
	/// </summary>
	public void FireOnConnectionSuccess() {
		OnConnectionSuccess();
	}
	public void FireOnConnectionFailure() {
		OnConnectionFailure();
	}
	/// <summary>
	/// The string is passed through untouched, with no parsing or validation, so a null or empty
	/// value reaches every handler as given.
	/// </summary>
	public void FireOnJoinRoomSuccess(string _data) {
		OnJoinRoomSuccess(_data);
	}
	public void FireOnJoinRoomFailure() {
		OnJoinRoomFailure();
	}
	public void FireOnEnterUserSuccess(string _data) {
		OnEnterUserSuccess(_data);
	}
	public void FireOnEnterUserFailure() {
		OnEnterUserFailure();
	}
	public void FireOnGameStartSuccess() {
		OnGameStartSuccess();
	}
	/// <summary>
	/// Game start is the one pair where failure, not success, carries a string payload.
	/// </summary>
	public void FireOnGameStartFailure(string _data) {
		OnGameStartFailure(_data);
	}
	public void FireOnTypingSuccess(string _data) {
		OnTypingSuccess(_data);
	}
	public void FireOnTypingFailure() {
		OnTypingFailure();
	}
	public void FireOnReadySuccess(string _data) {
		OnReadySuccess(_data);
	}
	public void FireOnReadyFailure() {
		OnReadyFailure();
	}
	/// <summary>
	/// From here, method names drop the On prefix but still raise the matching On event.
	/// </summary>
	public void FireLeaveSuccess(string _data) {
		OnLeaveSuccess(_data);
	}
	public void FireLeaveFailure() {
		OnLeaveFailure();
	}
	public void FireGameResultSuccess(string _data) {
		OnGameResultSuccess(_data);
	}
	public void FireGameResultFailure() {
		OnGameResultFailure();
	}
	public void FireRematchRequestSuccess(string _data) {
		OnRematchRequestSuccess(_data);
	}
	public void FireRematchRequestFailure() {
		OnRematchRequestFailure();
	}
	/// <summary>
	/// Rematch acceptance and decline carry no payload on either outcome.
	/// </summary>
	public void FireRematchAcceptedSuccess() {
		OnRematchAcceptedSuccess();
	}
	public void FireRematchAcceptedFailure() {
		OnRematchAcceptedFailure();
	}
	public void FireRematchDeclineSuccess() {
		OnRematchDeclineSuccess();
	}
	public void FireRematchDeclineFailure() {
		OnRematchDeclineFailure();
	}
}
