/*
 * Drives an on-screen button whose behaviour branches on its tag (element, episode, group, market,
 * bottom, history). Outside input code calls OnTouchBegin/OnTouchMove/OnTouchEnd, and presses are
 * forwarded to GameController.Instance.ButtonPress. Position is eased in LateUpdate toward a
 * target set by GoTo, while scale, wobble, shake and spiral animations run as coroutines started
 * by name. Dragging a selected element onto another records that element through trigger
 * callbacks, and once the dragged one settles back at its touch start, LateUpdate presses the
 * recorded partner.
 */
using UnityEngine;
using System.Collections;

public class Button : MonoBehaviour {

	public float ScaleTime = 1.0f;//Время начала и конца сжатия и расширения
	public float RefreshTime = 0.01f;//Время на каждое увеличение размера во время Resize

	public float Big;		//Размер большой
	public float Medium;	//Размер средний
	public float Small;		//Размер маленький
	public float Smallest;	//Размер еще меньше
	public int SpiralCount;	//Количество кругов спирали
	public float CircleTime;//Время выполнения Circle
	
	public float SelectSpeed;//Скорость выделения
	public float SelectAngle;//Угол выделения
	
	public float NotCombineAmplitude;//Размер отклонения
	public float NotCombineSpeed;//Скорость отклонения
	public float NotCombineTime;//Время отклонения
	
	public float DefaultMoveTime = 0.1f;//Время перемещения
	public float TouchPeriod;			// Время ожидания пока палец движется по кнопке чтобы загорелась кнопка
	public float TouchScale;			// На сколько увеличится кнопка при свайпе
	
	public string el_name;
	public string desc;
	public int id;
	public float PosAccuracy;
	
	public bool Selected=false;
    public bool Touched=false;						// Палец на кнопке
	public bool TipEnabled=false;
	
	private bool SelectAnimation=false;
	private Vector3 OriginalScale;					// Оригинальный размер
	private float StartTouchScale;					// Размер в момент нажатия
	private Vector3 StartTouchPosition = Vector3.zero;	// Позиция во время нажатия
	private Vector3 TargetPoint;					// Целевая позиция для плавного перемещения
	private float MoveTime;							// Время плавного перемещения
	
	public string price;

	public TextMesh Text; 							//Текст кнопки
	private Button otherButton;						//Ссылка на кнопку - в которую перетащили кнопку, если такой нету то = null
	
	
	private SpriteRenderer Contour;
	private SpriteRenderer TipLight;
	
	public Vector3 PressOffset;		// Смещение во время нажатия
	private Vector3 StartPosition;	// Начальная позиция	
	
	public TextMesh progress_text;
	public TextMesh tip_counter;
	
	private bool moved = false;
	
	//time update:
	private float prev_upd;
	private float upd_timeout = 0.5f;
	
	
	/// <summary>
	/// Looks up child parts by exact object name; if several children share a name, the last one
	/// found is kept.
	/// </summary>
	void Awake()
	{
		TextMesh[] texts = GetComponentsInChildren<TextMesh>();
		foreach(TextMesh txt in texts)
		{
			if(txt.name.Equals("Text"))Text = txt;		
			if(txt.name.Equals("tip_counter"))tip_counter=txt;		
		}
		SpriteRenderer[] spr_rend = GetComponentsInChildren<SpriteRenderer>();
		foreach(SpriteRenderer sr in spr_rend)
		{
			if(sr.name.Equals("contour_light"))Contour=sr;
			if(sr.name.Equals("tip_active"))TipLight=sr;
		}
	}
	
		
	void Start ()
	{
		prev_upd = Time.time;
		// The market button with id 77 is left out of both the text setup here and the progress
		// display below.
		if( tag.Equals("ElementButton") || tag.Equals("EpisodeButton") || tag.Equals("GroupButton")|| (tag.Equals("MarketButton") && id!=77))//priorities:
		{
			Text.renderer.sortingOrder = -2;//text
			if(null!=progress_text)progress_text.renderer.sortingOrder = -2;//progress
			Text.text = el_name;
		}
		if(tag.Equals("BottomButton")&&id==1)
		{
			Text.renderer.sortingOrder = 1;//text
			tip_counter.renderer.sortingOrder = 3;//counter
			// The hint counter starts visible only when there is mana; LateUpdate then keeps its
			// visibility current.
			if(Statistics.Instance.Mana>0)//hintcounter to screen at first
			{
				tip_counter.renderer.enabled = true;
			}
		}
		if(tag.Equals("HistoryButton"))
		{
			TextMesh[] texts = GetComponentsInChildren<TextMesh>();
			foreach(TextMesh txt in texts)
			{
				txt.renderer.sortingOrder = -3;
			}
		}
		if( tag.Equals("EpisodeButton") || (tag.Equals("MarketButton") && id!=77))//progress for episodes and market
		{
			ShowProgress();		
		}
		MoveTime = DefaultMoveTime;
	}
	
	public void SetColor(Color c){
		SpriteRenderer[] ren = GetComponentsInChildren<SpriteRenderer>();
		foreach (SpriteRenderer r in ren) {
			r.color = c;
		}
	}
	
	/// <summary>
	/// A null argument restores the element's own name as the label.
	/// </summary>
	public void SetText(string s){
		if(s!=null){Text.text = s;}
		else{Text.text = el_name;}
	}
	
	public void ShowProgress(){
		//handling of progress in buttons
		progress_text.text = price;
	}
	
	
	/// <summary>
	/// Only the first overlapping element is recorded while no partner is held, and both buttons
	/// light their contours as feedback.
	/// </summary>
	void OnTriggerStay2D(Collider2D coll) {
		if(tag.Equals("ElementButton") && coll.gameObject.tag.Equals("ElementButton")  && Selected &&  otherButton==null)/*Находимся ли мы уже рядом с другой ячейкой (соответственно otherButton = null)*/
		{
			otherButton=coll.GetComponent<Button>();
			ConturEnable(true);
			coll.GetComponent<Button>().ConturEnable(true);
		}
	}
	
	/// <summary>
	/// The partner is cleared only while the finger is still down; an exit after release leaves it
	/// for LateUpdate to press.
	/// </summary>
	void OnTriggerExit2D(Collider2D coll) {	
		if( tag.Equals("ElementButton") && coll.gameObject.tag.Equals("ElementButton") )
		{
			if(Selected)
			{
				ConturEnable(false);
				coll.GetComponent<Button>().ConturEnable(false);
			}
			if(Touched)
			{
				otherButton = null;
			}
		}
	}
	
	
	/// <summary>
	/// Market buttons skip the press here and are pressed on release instead, so a drag over them
	/// does not count as a tap. Touch scaling and home position apply only when ButtonPress returns
	/// nonzero.
	/// </summary>
	public void OnTouchBegin()
	{
		if( tag.Equals("BottomButton") )
		{
			StartPosition = transform.position;
			transform.position+=PressOffset;
		}
		if(!tag.Equals("MarketButton") && GameController.Instance.ButtonPress(this) != 0)//if process button - doesn't touch mode
		{
			if(tag.Equals("ElementButton"))
			{
				Touched=true;
				// Captured once, so later touches scale relative to the first recorded size rather
				// than the current one.
				if(StartTouchScale==0) StartTouchScale=transform.localScale.x;
				ScaleTouch();
				// A zero vector means "not yet recorded", so the home position is taken on the
				// first touch and kept afterwards.
				if (StartTouchPosition == Vector3.zero) {
					StartTouchPosition = transform.position;	
				}
			}
		}
	}
	
	
	public void OnTouchMove(Vector3 pos)
	{
		// Setting this flag stops OnTouchEnd from pressing a market button after a drag.
		moved = true;
		if(tag.Equals("ElementButton") && Selected)
		{
			GoTo(pos);
		}
	}
	
	
	public void OnTouchEnd()
	{
		if( tag.Equals("BottomButton") )
		{
			transform.position = StartPosition;//back to position after press
		}
		if(tag.Equals("ElementButton") && Touched)
		{		
			// A button released more than PosAccuracy away from its home glides back there.
			if((transform.position - StartTouchPosition).magnitude > PosAccuracy)//If moved
			{	
				GoTo(StartTouchPosition);//go back
			}
			GetComponent<Collider2D>().enabled=true;//turn on collider
			Touched=false;
			if(StartTouchScale!=0)ScaleNotTouch();//scalle back
		}
		if(tag.Equals("MarketButton")&&!moved)GameController.Instance.ButtonPress(this);
		moved = false;


	}
	
	public void SaveScale(){
		OriginalScale = transform.localScale;
	}
	
	void LateUpdate(){
		if(Text!=null){
			//Работа с надписью на кнопке групп
			if(ButtonController.Instance.current_mode == Mode.ElementCreated){
				Text.renderer.enabled = transform.CompareTag("GroupButton");
			}
			else Text.renderer.enabled = false;
			// This block shows these labels in every mode; a group button keeps the result set just
			// above.
			if( transform.CompareTag("ElementButton") || transform.CompareTag("EpisodeButton")|| (transform.CompareTag("MarketButton") && id!=77) || transform.CompareTag("HistoryButton") || (transform.CompareTag("BottomButton") && id==1 && Statistics.Instance.unl_mana<=0) ) //unmask text for components anyway. for hint - only when there are hints available
			{
				//priorities for text components
				Text.renderer.enabled = true;
			}
			else if(!transform.CompareTag("GroupButton")) Text.renderer.enabled = false;
		}
		// The hint button shows the countdown string as its label and the mana string in its
		// counter, and hides the counter at zero.
		if( transform.CompareTag("BottomButton") && id==1 )
		{
			Text.text = GameController.Instance.tip_countdown_string;
			tip_counter.text = Statistics.Instance.ManaStr;
			if(Statistics.Instance.Mana==0)
			{
				tip_counter.renderer.enabled=false;
			}else
			{
				tip_counter.renderer.enabled=true;
			}
		}
		
		
		// The squared distance is compared with PosAccuracy here, so for example PosAccuracy 0.01
		// means within 0.1 units. Once the button has settled home, a recorded partner is pressed
		// and cleared; otherwise the select wobble is started or stopped to match Selected.
		if((transform.position - StartTouchPosition).sqrMagnitude < PosAccuracy)
		{
			if(otherButton!=null){//if found another element in environs and when finger is released - combine them
				GameController.Instance.ButtonPress(otherButton);
				otherButton=null;
			}else{
				if(Selected && !SelectAnimation && !Touched)SelectAnim();//Если перетаскиваемый объект не движется
				if(!Selected && SelectAnimation)DeselectAnim();//Если не выделен
			}
		}
			if(tag.Equals("MarketButton") && id==1)
			{
				// The video-ad button turns grey while on cooldown or while Advertisement is not
				// ready or not initialized, and its text is refreshed on every frame.
				if(GameController.Instance.videoad_cooldown || !UnityEngine.Advertisements.Advertisement.isReady() || !UnityEngine.Advertisements.Advertisement.isInitialized)
				{
					SetColor(Color.grey);	
				}
				SetText( GameController.Instance.GetVideoAdText() );
			}
		transform.position+=Move()*Time.deltaTime;

	}
	

	
	/// <summary>
	/// Returns remaining offset divided by MoveTime, so each frame covers deltaTime/MoveTime of the
	/// gap, for example 0.02/0.1 = 20%, which gives an eased approach. A MoveTime of 0 stops
	/// motion.
	/// </summary>
	private Vector3 Move(){//Возвращает скорость
		if(MoveTime!=0)return (TargetPoint-transform.position)/MoveTime;
		else return Vector3.zero;

	}
	
	/// <summary>
	/// Each scale method stops the running Resize first, so only one resize animation drives
	/// localScale at a time.
	/// </summary>
	public void ScaleBigger(){
		StopCoroutine("Resize");
		StartCoroutine("Resize",Big);
	}
	
	private void ScaleTouch(){
		StopCoroutine("Resize");
		StartCoroutine("Resize",TouchScale*StartTouchScale);
	}
	
	private void ScaleNotTouch(){
		StopCoroutine("Resize");
		StartCoroutine("Resize",StartTouchScale);
	}
	
	public void ScaleMedium(){
		StopCoroutine("Resize");
		StartCoroutine("Resize",Medium);
	}
	
	public void ScaleSmaller(){
		StopCoroutine("Resize");
		StartCoroutine("Resize",Small);
	}
	
	public void ScaleSmallest(){
		StopCoroutine("Resize");
		StartCoroutine("Resize",Smallest);
	}
	
	public void ScaleOriginal(){
		StopCoroutine("Resize");
		StartCoroutine("Resize",OriginalScale.x);
	}

	public void Raze(){//Уменьшает объект до 0
		StopCoroutine("Resize");
		StartCoroutine("Resize",0f);
	}
	
	public void Back(){//Возвращает исходный размер
		StopCoroutine("Resize");
		StartCoroutine("Resize",OriginalScale.x);
	}

	/// <summary>
	/// The argument is the target uniform scale. Each frame lerps from the current scale by a ratio
	/// that grows from 0 toward 1 over one second of Time.time, so the scale closes in faster than
	/// linearly.
	/// </summary>
	IEnumerator Resize(float multipler){
		float time = 1f;
		float startTime = Time.time;
		float delta=0;

		while(delta<time)
		{
			float ratio = delta/time;
			transform.localScale = Vector3.Lerp(transform.localScale,Vector3.one*multipler,ratio);
			delta = Time.time-startTime;
			yield return null;
		}
	}
	
	/// <summary>
	/// Rotates by SelectSpeed degrees per frame and reverses after passing ±SelectAngle, for
	/// example speed 1 and angle 5 swings between about 6 and −6 degrees. It never ends on its own;
	/// DeselectAnim or StopAnim stop it.
	/// </summary>
	IEnumerator Select(){
		float k=SelectSpeed;
		for(float i=0;;){
			if(i>SelectAngle)k=-1*SelectSpeed;
			if(i<-SelectAngle)k=1*SelectSpeed;
			transform.Rotate(0,0,k);
			i+=k;
			yield return null;
		}
	}
	
	/// <summary>
	/// Shakes horizontally around the starting position with PingPong offsets in [−amplitude,
	/// amplitude]. The sign of x mirrors the direction for buttons on the left and right sides.
	/// </summary>
	IEnumerator NotCombine(){
		float time = NotCombineTime;
		float startTime = Time.time;
		float delta=0;
		float pos_k = Mathf.Sign(transform.position.x);
		Vector3 originalPosition = transform.position;

		while(delta<time)
		{
			transform.position = originalPosition + pos_k*new Vector3(Mathf.PingPong(Time.time*NotCombineSpeed,2*NotCombineAmplitude) - NotCombineAmplitude,0,0);
			delta = Time.time-startTime;
			yield return null;
		}
	}
	
	/// <summary>
	/// Starts from a random point pushed 4 units outward along its own direction, then spirals
	/// toward center. The angle advances 360 degrees per second and the radius shrinks faster as
	/// the ratio grows. Each step only sets a GoTo target, so the Move easing in LateUpdate
	/// produces the actual motion.
	/// </summary>
	IEnumerator CircleMove(Vector3 center)
	{
		Vector3 targetpos = default(Vector3);
		float angle = 0;
		float time = CircleTime;
		float startTime = Time.time;
		float delta=0;
		
		Vector3 randpoint = new Vector3(Random.Range(-0.6f, 0.6f), Random.Range(-1f, 1f));
		randpoint += 4*randpoint.normalized;
		float radius = (randpoint-center).magnitude;
		
		while(delta<time)
		{
			float ratio = delta/time;
			
			targetpos.x = Vector3.Lerp(randpoint,center,ratio).x + radius*Mathf.Cos(Mathf.Deg2Rad*angle);
			targetpos.y = Vector3.Lerp(randpoint,center,ratio).y + radius*Mathf.Sin(Mathf.Deg2Rad*angle);
			targetpos = Vector3.Lerp(transform.position,targetpos,ratio);
			
			GoTo(targetpos);
			
			radius-=radius*ratio;
			angle+=360f*Time.deltaTime;
			delta = Time.time-startTime;
			yield return null;
		}
	}
	
	
	public void GoTo(Vector3 pos,float time)
	{
		MoveTime=time;
		TargetPoint = pos;			
	}
	
	public void GoTo(Vector3 pos)
	{
		MoveTime=DefaultMoveTime;
		TargetPoint = pos;
	}
	
	/// <summary>
	/// Object.Destroy takes effect at the end of the frame, so Raze still starts here.
	/// </summary>
	public void Destroy(){
		
		Destroy (gameObject);
		Raze ();
		
	}
	
	public void DestroyChilds(int type)
	{
		// GetComponentsInChildren includes this button itself, so the loop skips it.
		Button[] BTNs = GetComponentsInChildren<Button>();
		foreach (Button B in BTNs)
		{
			if(B!=this)B.Destroy(type);
		}

	}
	
	public void Destroy(int type){
		// Stopping all coroutines first halts any wobble, shake or resize before the exit
		// animation.
		StopAllCoroutines();
		if(Selected)GameController.Instance.ButtonPress(this);//When try to delete button - deselect it
		
		switch(type){
		// Type 1 slides the button horizontally by 4 times the x of its normalized position, for
		// example (3,4) moves 2.4 right, or 8 right when x is 0. The object is destroyed after two
		// move times. Type 3 destroys it at once, and any other type shrinks it to 0 and destroys
		// it after ScaleTime/2.
		case 1:
			if(transform.position.normalized.x!=0)
				GoTo(transform.position+transform.position.normalized.x*Vector3.right*4,DefaultMoveTime);
			else GoTo(transform.position+Vector3.right*8,DefaultMoveTime);
			Destroy (gameObject,DefaultMoveTime*2);
		break;
		case 3:
			Destroy (gameObject);
		break;
		default:
			Destroy(gameObject,ScaleTime/2);
			Raze();
		break;
		}
	}
	
	void OnDestroy()
	{
	}
	
	public void Circle(Vector3 pos){
		StartCoroutine("CircleMove",pos);
	}
	
	
	public void NotCombined(){//Анимация и звук невозможности комбинации
		// StopAnim resets the rotation so the shake starts from an upright button.
		StopAnim();
		NotCombineAnim();
	}

	private void NotCombineAnim()
	{
        print(el_name + " not_combine");
		StartCoroutine("NotCombine");
	}
	
	public void SelectAnim()
	{
		SelectAnimation = true;
		StartCoroutine("Select");
	}
	
	public void DeselectAnim()
	{
		SelectAnimation = false;
		StopCoroutine("Select");	
		transform.rotation = Quaternion.Euler(0,0,0);
	}
    public void TouchSelectAnim()
    {
        StartCoroutine("Touching");
    }

	/// <summary>
	/// Also stops Resize and CircleMove, so a scale or spiral animation in progress freezes where
	/// it is.
	/// </summary>
	public void StopAnim()
	{
		SelectAnimation = false;
		StopAllCoroutines();
		transform.rotation = Quaternion.Euler(0,0,0);
	}

	public void SetActive(bool b) { gameObject.SetActive(b); }
	
	public void DisableCollider() {
		GetComponent<Collider2D>().enabled=false;	
	}
	public void EnableCollider() {
		GetComponent<Collider2D>().enabled=true;
	}
	
	public void RendererEnable(bool b) {
		SpriteRenderer[] R = GetComponentsInChildren<SpriteRenderer>();
		foreach (SpriteRenderer r in R) {
			r.enabled=b;
		}
	}
	public void ConturEnable(bool state) {
		Contour.enabled = state;
	}
	
	/// <summary>
	/// Keeps the TipEnabled flag and the highlight renderer in step.
	/// </summary>
	public void TipLightEnable(bool state) {
		TipEnabled = state;
		TipLight.enabled=state;
	}
}
