/*
 * Shows tutorial balloons. Each StartTutor method removes the current balloons, stops any step
 * still pending, and starts a coroutine that waits half a second before placing its step's
 * balloons. Balloons are attached to or placed near group and element buttons, which are found by
 * tag and matched on Button.id. Every balloon created goes into current_balloons so
 * DestroyBalloons can remove it later.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Tutorial : MonoBehaviour {

	public GameObject GoalPrefab;
	public GameObject TapGroupPrefab;
	public GameObject TapElementPrefab;
	public GameObject NewElementHerePrefab;
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	public void StartTutor1() {
		DestroyBalloons();
		StartCoroutine("Tutor_1");
	}
	public void StartTutor2() {
		DestroyBalloons();
		StartCoroutine("Tutor_2");
	}
	public void StartTutor3() {
		DestroyBalloons();
		StartCoroutine("Tutor_3");
	}
	public void StartTutor4() {
		DestroyBalloons();
		StartCoroutine("Tutor_4");
	}
	public void StartTutor5() {
		DestroyBalloons();
		StartCoroutine("Tutor_5");
	}
	public void StartTutor6() {
		DestroyBalloons();
		StartCoroutine("Tutor_6");
	}
	/// <summary>
	/// Parents the balloon to the group button with the given id and moves it 0.8 left in local
	/// space, so it follows that button. With no match it stays where the prefab put it, and with
	/// several matches the last one wins.
	/// </summary>
	private void GroupBalloon(GameObject balloon_prefab, int group_id) {
		GameObject[] objs = GameObject.FindGameObjectsWithTag("GroupButton");
		GameObject obj = Instantiate(balloon_prefab) as GameObject;
		foreach(GameObject group in objs) {
			if(group.GetComponent<Button>().id == group_id) {
				obj.transform.parent = group.transform;
				obj.transform.localPosition = new Vector3(-0.8f,0,0);
			}
		}
		current_balloons.Add(obj);
	}
	/// <summary>
	/// Unlike a group balloon, this one is turned 90 degrees, left unparented and placed 0.5 below
	/// an unselected element button with the id; selected buttons are skipped.
	/// </summary>
	private void TapElementHere(int el_id) {
		GameObject[] objs = GameObject.FindGameObjectsWithTag("ElementButton");
		GameObject obj = Instantiate(TapElementPrefab) as GameObject;
		obj.transform.rotation = Quaternion.Euler(new Vector3(0,0,90));
		foreach(GameObject group in objs) {
			if(group.GetComponent<Button>().id == el_id &&
			   !group.GetComponent<Button>().Selected) {
				obj.transform.position = group.transform.position + new Vector3(0f,-0.5f,0f);
			}
		}
		current_balloons.Add(obj);

	}
	List<GameObject> current_balloons = new List<GameObject>();
	public void Tutor1() {

		// The goal balloon sits relative to the Statistics object, 1.3 left and 3.1 up.
		Vector3 pos = FindObjectOfType<Statistics>().transform.position + new Vector3(-1.3f, 3.1f, 0f);
		current_balloons.Add(Instantiate(GoalPrefab, pos, Quaternion.Euler(new Vector3(0,0,90))) as GameObject);
		GroupBalloon(TapGroupPrefab, 13);
	}

	public void Tutor2() {
		GroupBalloon(TapGroupPrefab, 13);
	}
	public void Tutor3() {
		TapElementHere(130);
	}
	public void Tutor4() {
		TapElementHere(130);
	}
	public void Tutor5() {
		GroupBalloon(NewElementHerePrefab, 5);
	}
	public void DestroyBalloons() {
		// A step still waiting to place its balloons is stopped too.
		StopAllCoroutines();
		foreach(GameObject a in current_balloons) {
			Destroy(a.gameObject);
		}
		current_balloons.Clear();
	}

	IEnumerator Tutor_1() {
		yield return new WaitForSeconds(0.5f);
		Tutor1();
	}
	IEnumerator Tutor_2() {
		yield return new WaitForSeconds(0.5f);
		Tutor2();
	}
	IEnumerator Tutor_3() {
		yield return new WaitForSeconds(0.5f);
		Tutor3();
	}
	IEnumerator Tutor_4() {
		yield return new WaitForSeconds(0.5f);
		Tutor4();
	}
	IEnumerator Tutor_5() {
		yield return new WaitForSeconds(0.5f);
		Tutor5();
	}
    /// <summary>
    /// Step 6 places the same balloon as step 5.
    /// </summary>
    IEnumerator Tutor_6()
    {
        yield return new WaitForSeconds(0.5f);
        Tutor5();
    }
}
