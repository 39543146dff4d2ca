/*
 * Plays a one-shot four-frame sprite animation loaded from Resources, swapping frames every 0.04
 * seconds and destroying its GameObject after the last frame.
 */
using UnityEngine;

public class Boom2 : MonoBehaviour {
	protected Sprite[] delSprite;//序列帧
	private int m_frame;//当前帧
	protected float delTime = 0.04f;//更换序列帧间隔时间
	private int count = 4;//序列帧个数
	private SpriteRenderer m_sprite;
	
	void Start () {
		m_sprite = this.gameObject.GetComponent<SpriteRenderer>();
		delSprite = new Sprite[count];
		//加载序列帧图像
		for(int i = 1; i <= count; i ++){
			string sUrl = "Animal/za" + i;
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
			// Resets to the fixed interval; any overshoot past zero is dropped.
			delTime = 0.04f;
		}
	}
}
