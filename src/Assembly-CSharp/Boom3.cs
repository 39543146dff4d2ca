/*
 * Plays a one-shot sprite animation like Boom2, but the frame count, interval and Resources prefix
 * can be set in the Inspector. Frames load from url plus 1 to count, and the GameObject is
 * destroyed after the last frame.
 */
using UnityEngine;

public class Boom3 : MonoBehaviour {
	protected Sprite[] delSprite;//序列帧
	private int m_frame;//当前帧
	public float delTime = 0.05f;//更换序列帧间隔时间
	public int count = 7;//序列帧个数
	public string url = "Animal/texiao2/";
	private SpriteRenderer m_sprite;
	private float m_interval;
	
	void Start () {
		m_sprite = this.gameObject.GetComponent<SpriteRenderer>();
		// delTime is counted down every frame, so its configured value is kept here and restored
		// after each swap.
		m_interval = delTime;
		delSprite = new Sprite[count];
		//加载序列帧图像
		for(int i = 1; i <= count; i ++){
			string sUrl = url + i;
			Texture2D t = Resources.Load(sUrl) as Texture2D;
			delSprite[i-1] = Sprite.Create(t, new Rect(0, 0, t.width, t.height), new Vector2(0.5f,0.5f));
		}
		
	}
	
	// Update is called once per frame
	void Update () {
		delTime -= Time.deltaTime;
		if(delTime <= 0){
			m_frame ++;
			
			//如果超过总帧,销毁自身
			if(m_frame >= count){
				Destroy(this.gameObject);
				return;
			}
			
			//更换图片
			m_sprite.sprite = delSprite[m_frame];
			delTime = m_interval;
		}
	}
}
