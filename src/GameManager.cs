/*
 * Runs one round of a multiplayer number game: it seats up to four opponents, takes the local
 * player's three-digit number, reveals the winning number and rewards the winners. Outside calls
 * to EnterUser, Status, ReavelNumber, GameResult and LeaveUser update the User children of
 * goUserContainer. Timed steps drive the reveal: DisableTypingTimer starts the spin,
 * ShowWinningPopup follows 3 seconds later, and HighlightWinner follows 2 seconds after that.
 * listBlankPos holds the free seat indices used by EnterUser, LeaveUser and Rematch. GameResult
 * and ReavelNumber must run before the reveal, which reads txtWinningNumber and each user's
 * status.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
public class GameManager : MonoBehaviour {

	/// <summary>
	/// Only the first Awake sets this, so a second GameManager leaves it pointing at the first one.
	/// </summary>
	public static GameManager Instance;
	public GameObject goWaitingPanel, goGameTable, goTypingPanel, goUserContainer;
	public Button typingButton;
	public GameObject[] arrUserPrefab;
	public GameObject goCoinPrefab, goWinnerParticlePrefab;
	public Vector2[] arrUserPos, arrUserCrownEndPos, arrUserCoinEndPos;
	public Vector3[] arrUserWinningEffectPos;
	public GameObject goWaitingForOpponentTimer, goTypingTimer, goSpinNumber;
	public AnimationClip[] winningPopUpAnimationClip;
	public GameObject goWinningPopup, goSpinPanel;
	public string sBetNumber;
	public Text txtBetAmount, txtWinningNumber, txtWinningPopupHeading, txtRematchText;
	public Text[] txtDigitsOfWinningNo;
	public GameObject  goRematchPopup;
	public AudioSource winningPopupAudioSource;
	public GameObject crownPrefab;
	public AudioClip warningClip, timerClip, spinClip, winningClip;
	public GameObject goGameRulePanel;

	public int iGameStartCoin, iWinCount, iPlayCount;
	int iWinnerCount, iSS, iMM, iUserCount;
	bool bDuplicateUser;
	int iWinningAmount;
	/// <summary>
	/// Indices of unused seats into arrUserPos and its matching arrays, and the front entry is the
	/// next seat to fill. It is refilled with 0 to 3, so each seat array needs at least four
	/// entries.
	/// </summary>
	List<int> listBlankPos = new List<int>();

	void Awake()
	{
		if (Instance == null) {
			Instance = this;
		}
	}

	void OnEnable(){
		listBlankPos.Clear ();
		for (int i = 0; i < 4; i++) {
			listBlankPos.Add (i);
		}
		goGameRulePanel.SetActive (false);
	}

	public void WaitingForOpponentTimer(float _time){
		// Clears the previous round's winner count and result UI before the wait countdown starts.
		iWinnerCount = 0;
		goSpinNumber.SetActive (false);
		goWinningPopup.SetActive (false);
		goTypingTimer.SetActive (false);
		goWaitingForOpponentTimer.GetComponent<Timer1> ().StartTimer (_time);
		goWaitingForOpponentTimer.SetActive (true);
	}

	public IEnumerator TypingTimer(){
		Debug.Log ("Typing timer");
		SetBetAmount ();
		goTypingPanel.SetActive (true);
		goTypingTimer.GetComponent<Timer1>().timerText.color = Color.white;
		// The timer counts 15 seconds, but the panel itself closes after the 3-second wait below.
		goTypingTimer.GetComponent<Timer1> ().StartTimer (15);
		goTypingTimer.SetActive (true);

		typingButton.interactable = true;		
		Debug.Log ("Typing timer");
		yield return new WaitForSeconds (3f);
		if (Instance != null) {
			goTypingPanel.SetActive (false);
		}
		// Only an entry of exactly three characters is sent from here, and any other entry sends
		// nothing.
		if (GamePlay.Instance.ifUserInputTxt.text.Length == 3) {
			SocketController.Instance.Ready (GamePlay.Instance.ifUserInputTxt.text);
		}
	}

	void SubmitNumber(){
		Debug.Log ("enter submit number");
		string number = GamePlay.Instance.ifUserInputTxt.text;
		if (number.Length == 3) {
			SocketController.Instance.Ready (number);
		} else {
			// The upper bound of the int overload is exclusive, so this gives 100 to 998, always
			// three digits.
			int randomNum = Random.Range (100, 999);
			GamePlay.Instance.ifUserInputTxt.text = randomNum.ToString ();
			SocketController.Instance.Ready (randomNum.ToString());
		}
		goTypingPanel.SetActive (false);
		typingButton.interactable = false;
	}

	public void DisableTypingTimer(){
		Debug.Log ("enter disable");
		goTypingTimer.SetActive (false);
		goTypingPanel.SetActive (false);
		typingButton.interactable = false;
		// ShowWinningPopup fires 3 seconds later, while the looping spin clip plays.
		Invoke ("ShowWinningPopup", 3f);
		PlayWinOrSpinAudio (spinClip);
		goSpinNumber.SetActive (true);
	}
		
	void ShowWinningPopup(){
		Debug.Log ("Show Winning Popup");
		// While the rematch popup is showing, the whole reveal is skipped, HighlightWinner
		// included.
		if (!goRematchPopup.activeInHierarchy) {
			PlayWinOrSpinAudio (winningClip);
			goWinningPopup.GetComponent<Animation> ().clip = winningPopUpAnimationClip [0];
			goWinningPopup.GetComponent<Animation> ().Play ();
			goWinningPopup.SetActive (true);
			// Reads three characters of txtWinningNumber, so a shorter winning number throws here.
			for (int i = 0; i < 3; i++) {
				Debug.Log ("Winning no: " + txtWinningNumber.text);
				Debug.Log ("Number: " + i + " " + txtWinningNumber.text[i]);
				txtDigitsOfWinningNo [i].text = txtWinningNumber.text [i].ToString ();
			}
			goSpinNumber.SetActive (false);

			// The shown pot drops to 80 percent, floored. For example, 105 becomes 8400 / 100 =
			// 84.
			txtBetAmount.text = Mathf.FloorToInt (int.Parse (txtBetAmount.text) * 80 / 100f).ToString ();
			Invoke ("HighlightWinner", 2f);
		}

	}

	IEnumerator HideWinningPopUpPanel(){
		goWinningPopup.GetComponent<Animation> ().clip = winningPopUpAnimationClip [1];
		goWinningPopup.GetComponent<Animation> ().Play ();
		yield return new WaitForSeconds (1f);
		goWinningPopup.SetActive (false);
	}

	void HighlightWinner(){
		StartCoroutine ("HideWinningPopUpPanel");
		for (int i = 0; i < goUserContainer.transform.childCount; i++) {
			User user = goUserContainer.transform.GetChild (i).gameObject.GetComponent<User> ();
			// A winner is found by plain string equality between the status that ReavelNumber set
			// and the winning number.
			if (user.txtStatus.text == txtWinningNumber.text) {
				user.goCrown.SetActive (true);
				// The winner's seat, not its place among the children, which a freed and reused seat changes.
				int iSeat = System.Array.IndexOf (arrUserPos, user.endPos);
				// EnterUser always sets endPos from arrUserPos, so IndexOf finds the seat here.
				user.crownAnimationEndPos = arrUserCrownEndPos [iSeat];
				user.coinEndPos = arrUserCoinEndPos [iSeat];
				user.MoveCrown ();
				GameObject coin = Instantiate (goCoinPrefab, Vector3.zero, Quaternion.identity);
				StartCoroutine (MoveCoinPrefab (coin, user.coinEndPos, false,user.winningEffectPos));
				StartCoroutine (CrownAnimate (user.goCrown));
				iWinnerCount++;
			}
		}
		// The local player is checked separately and gets a fixed coin target and effect position.
		if (GamePlay.Instance.ifUserInputTxt.text == txtWinningNumber.text) {
			GamePlay.Instance.goMainUserCrown.SetActive (true);
			GameObject coin = Instantiate (goCoinPrefab, Vector3.zero, Quaternion.identity);
			StartCoroutine (MoveCoinPrefab (coin, new Vector2 (5,-60), true, new Vector3 (-1f , -2.25f, 0f)));
			StartCoroutine (CrownAnimate (GamePlay.Instance.goMainUserCrown));
			iWinnerCount++;

		}

	}

	IEnumerator CrownAnimate(GameObject _crown){

		float t = 0f;
		// t grows by frame time, so the crown scales up over about one second. Lerp clamps t, so
		// it ends at full size.
		while (t <= 1) {
			t += Time.deltaTime;
			_crown.GetComponent<RectTransform> ().localScale = Vector2.Lerp (Vector2.zero, Vector2.one, t);
			yield return null;
		}
		yield return null;
	}

	IEnumerator MoveCoinPrefab(GameObject _coinPrefab, Vector2 _pos, bool isMainUser, Vector3 _winnerEffectPos)
	{
		// One particle effect is spawned for each winner at its effect position and is not
		// destroyed here.
		GameObject winnerParticle = Instantiate (goWinnerParticlePrefab);
		winnerParticle.transform.position =  _winnerEffectPos;
		float t = 0;
		Vector3 startPos = Vector3.zero;
		Vector3 endPos = new Vector3 (_pos.x, _pos.y, 0f);
		Debug.Log (endPos);
		while (t <= 1) {
			t += Time.deltaTime;
			// The coin slides from the world origin to _pos over about one second.
			_coinPrefab.transform.position = Vector3.Lerp (startPos, endPos, t);
			yield return null;
		}
		yield return new WaitForSeconds (0.3f);
		_coinPrefab.SetActive (false);
		// Only the local player's coin adds iWinningAmount, which ReavelNumber set, to the coin
		// text, and it does so once the coin is hidden.
		if (isMainUser) {
			Debug.Log ("Winning Amount: " + iWinningAmount);
			GamePlay.Instance.txtCoin.text = (int.Parse (GamePlay.Instance.txtCoin.text) + iWinningAmount).ToString ();
		}
	}

	public void LeaveButton(){
		AudioManager.Instance.ButtonTapSound ();
		CloseWaitingPanel ();
		SocketController.Instance.Leave ();
		SceneManager.LoadScene ("GameSelection");
	}

	public void CloseWaitingPanel(){
		// The animator trigger is set before the panel is deactivated.
		goWaitingPanel.GetComponent<Animator> ().SetTrigger ("tWaitingPanel");
		goWaitingPanel.SetActive (false);
	}

	public void EnterUser(string _sUserId, string _sUserName, string _image){
		Debug.Log ("Enter User, User Id: " + _sUserId);
		// A user id that is already seated is ignored, so a repeated join does not take a second
		// seat.
		bDuplicateUser = false;
		for (int i = 0; i < goUserContainer.transform.childCount; i++) {
			User user = goUserContainer.transform.GetChild (i).gameObject.GetComponent<User> ();
			if (user.sUserId == _sUserId) {
				bDuplicateUser = true;
				Debug.Log ("Duplicate user");
			}
		}
		if (!bDuplicateUser) {
			GameObject go;
			// The prefab is chosen by the side of the seat, with negative x using
			// arrUserPrefab[1]. Indexing listBlankPos[0] throws once all seats are taken.
			if (arrUserPos [listBlankPos [0]].x < 0) {
				go = Instantiate (arrUserPrefab [1], goUserContainer.transform);
			} else {
				go = Instantiate (arrUserPrefab [0], goUserContainer.transform);
			}	
			User user = go.GetComponent<User> ();
			user.LoadImage (_image);
			user.endPos = arrUserPos [listBlankPos [0]];
			user.sUserId = _sUserId;
			user.txtName.text = _sUserName;
			user.winningEffectPos = arrUserWinningEffectPos [listBlankPos [0]];
			// Removing the front entry claims that seat.
			listBlankPos.RemoveAt (0);
			iUserCount++;
		}
	}

	public void Status(string _stUserId, string _status){
		for(int i=0; i < goUserContainer.transform.childCount; i++){
			User user = goUserContainer.transform.GetChild (i).gameObject.GetComponent<User>();
			if (user.sUserId == _stUserId) {
				user.txtStatus.text = _status;
			}
		}		
	}

	public void LeaveUser(string _stUserId){
		for(int i=0; i < goUserContainer.transform.childCount; i++){
			User user = goUserContainer.transform.GetChild (i).gameObject.GetComponent<User>();
			if (user.sUserId == _stUserId) {
				// The freed seat is found by matching endPos against arrUserPos. It goes to the
				// back of the list, so other free seats are reused first.
				for (int j = 0; j < arrUserPos.Length; j++) {
					if (user.endPos == arrUserPos [j]) {
						listBlankPos.Add (j);
					}
				}
				// Destroy takes effect at the end of the frame, so childCount still includes this
				// user until then.
				Destroy (user.gameObject);
			}
		}
	}

	public void SetBetAmount(){
		// The pot is (opponents + 1) × stake. For example, 3 opponents with a stake of 50 give 4 ×
		// 50 = 200. A user destroyed this frame still counts.
		txtBetAmount.text = ((goUserContainer.transform.childCount + 1) * int.Parse(Database.Instance.GetString(Database.Key.AMOUNT))).ToString();

	}

	public void GameResult(string _sWinningNumber){
		txtWinningNumber.text = _sWinningNumber;
		Debug.Log ("My number: " + GamePlay.Instance.ifUserInputTxt.text);
		Debug.Log ("Winning number: " + _sWinningNumber);
		// The heading is chosen by comparing the local input text with the winning number.
		if (GamePlay.Instance.ifUserInputTxt.text == _sWinningNumber) {
			txtWinningPopupHeading.text = "You Win";
		} else {
			txtWinningPopupHeading.text = "You Lose";
		}
	}

	public void ReavelNumber(string _sNumber, string _sUserId, string _sWinningAmount){
		// The local player's number and winnings are set even when no opponent is left seated.
		if(_sUserId == Database.Instance.GetString(Database.Key.USER_ID)){
			GamePlay.Instance.ifUserInputTxt.text = _sNumber;
			iWinningAmount = int.Parse (_sWinningAmount);
		}
		// An opponent's status becomes its revealed number, which HighlightWinner then compares.
		for(int i=0; i < goUserContainer.transform.childCount; i++){
			User user = goUserContainer.transform.GetChild (i).gameObject.GetComponent<User>();
			if (user.sUserId == _sUserId) {
				user.txtStatus.text = _sNumber;

			}
		}		
	}

	public void Rematch(){

		// Removes every seated opponent, and the list below frees all four seats for the next
		// round.
		for (int i = goUserContainer.transform.childCount - 1 ; i >= 0 ; i--) {			
			Destroy (goUserContainer.transform.GetChild (i).gameObject);			
		}
		listBlankPos.Clear ();
		for (int i = 0; i < 4; i++) {
			listBlankPos.Add (i);
		}
		GamePlay.Instance.goMainUserCrown.SetActive (false);
		GamePlay.Instance.ifUserInputTxt.text = null;
		iWinnerCount = 0;
		// The stake is taken from the local coins. For example, 500 with a stake of 50 becomes
		// 450.
		GamePlay.Instance.txtCoin.text = (int.Parse(GamePlay.Instance.txtCoin.text) - int.Parse(Database.Instance.GetString(Database.Key.AMOUNT))).ToString();
		txtBetAmount.text = string.Empty;
		for (int i = 0; i < 3; i++) {
			// The three winning-digit slots go back to "X" placeholders.
			txtDigitsOfWinningNo [i].text = "X";
		}
		iPlayCount++;
	}

	void PlayWinOrSpinAudio(AudioClip _clip){
		// Sound plays only when the stored setting is "1". The spin clip loops until another clip
		// plays or StopAudio runs.
		if (Database.Instance.GetString (Database.Key.SOUND) == "1") {
			if (_clip == spinClip) {
				winningPopupAudioSource.loop = true;
			} else {
				winningPopupAudioSource.loop = false;
			}
			winningPopupAudioSource.clip = _clip;
			winningPopupAudioSource.Play ();
		}
	}

	public void StopAudio(){
		if (winningPopupAudioSource.isPlaying) {
			winningPopupAudioSource.Stop ();
		}
	}

	public void HelpPanelCloseButtonClick(){
		Animation animation = goGameRulePanel.GetComponent<Animation> ();
		animation.clip = animation.GetClip ("GameRuleCloseAnimation");
		animation.Play ();
		// CloseHelpPanel waits for the close clip's length, so the panel hides once the animation
		// ends.
		Invoke ("CloseHelpPanel", animation.clip.length);
	}

	public void HelpPanelOpenButtonClick(){
		goGameRulePanel.SetActive (true);
		Animation animation = goGameRulePanel.GetComponent<Animation> ();
		animation.clip = animation.GetClip ("GameRuleOpenAnimation");
		animation.Play ();
	}

	void CloseHelpPanel(){
		goGameRulePanel.SetActive (false);
	}
}
