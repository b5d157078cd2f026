/*
 * Draws an exit button and a red contact label as an on-screen overlay on one persistent object
 * that get_tw creates on demand. Start sizes the layout for the current screen, then loads the
 * button texture from streaming assets in a coroutine. Nothing is drawn until that texture exists.
 * sse and hhe show or hide both elements together, and pressing the button calls a static method
 * on an Android Java class.
 */
using System;
using UnityEngine;
using System.Collections;

public class MyTween : MonoBehaviour  {

	
	private static MyTween tw;
	private bool is_show_exit;
	private Texture tex_exit;
	private Rect rect_exit;
	
	private float screen_width=0,screen_height=0;
	public bool is_show_kefu;
	public Rect rect_exit_kf;
	
	void OnGUI()
	{
		// Skips all drawing, the label included, until Loadexit has set the texture.
		if(tex_nul())
			return;
	
	    draw_exit();
	}
	
	void draw_exit()
	{
		if(is_show_exit)
		{
			GUIStyle style = new GUIStyle();
			style.alignment =TextAnchor.MiddleCenter;
			style.fontSize = 25;
			style.normal.textColor = Color.white;
	
			style.normal.background = (Texture2D)tex_exit;
	
			if(GUI.Button(rect_exit,"",style))
			{
				AndroidJavaObject ee_jo = new AndroidJavaObject("com.cga.crashofcars3.m4399.PString");
				ee_jo.CallStatic("ee");
				ee_jo.Dispose();
			}
		}

		
		
		if(is_show_kefu)
		{
			GUIStyle style = new GUIStyle();
			style.alignment =TextAnchor.MiddleCenter;
			style.fontSize = 25;
			style.normal.textColor = Color.red;
			
			GUI.Label(rect_exit_kf, "客服邮箱：support@mail.example", style);
		}
		
	}
	

	/// <summary>
	/// The first call creates the object, keeps it across scene loads and caches the component in
	/// tw, and later calls return that cached component.
	/// </summary>
	public static MyTween get_tw()
	{
		if(tw==null)
		{
			GameObject obj = new GameObject();
			obj.AddComponent<MyTween>();
			DontDestroyOnLoad(obj);

			obj.name = "MyTT";
			tw = obj.GetComponent<MyTween>();
			
		}
		
		return tw;
	}



	bool tex_nul()
	{
		if(tex_exit==null)
		{
			return true;
		}


		return false;
	}
	
	
	public void addC(String str)
	{
		Int32.Parse(str);
	
	}
	
	void init_rect()
	{
		rect_exit = new Rect(105,879,197,69);
		rect_exit = change(rect_exit);
		
		rect_exit_kf = new Rect(205,600,397,69);
		rect_exit_kf = change(rect_exit_kf);
		
		
	}
	
	/// <summary>
	/// Scales a rectangle from 1920x1080 design coordinates to the screen; on 1280x720,
	/// (105,879,197,69) becomes (70,586,131.3,46).
	/// </summary>
	Rect change(Rect befor)
	{
		float scre_wid = Screen.width;
		float scre_hei = Screen.height;
		Rect fina  = new Rect(befor.x*scre_wid/1920,befor.y*scre_hei/1080,befor.width*scre_wid/1920,
			befor.height*scre_hei/1080);
		return fina;
	}


    public void sse()
    {
    	is_show_exit = true;	
    	is_show_kefu = true;	
    }

    public void hhe()
    {
    	is_show_exit = false;	
    	is_show_kefu = false;	
    }

    void Start()
    {
    	screen_width = Screen.width;
    	screen_height = Screen.height;
    	init_rect();
    	load_tex();

    	show_start();
    }
    
    void show_start()
    {


    }
    
    void show_start_ad()
    {
    	
    }
    

    void load_tex()
    {
        StartCoroutine(Loadexit("bin/Data/000000000000000.assets"));
    }

    IEnumerator Loadexit(string name)
    {
    	

    	string url = Application.streamingAssetsPath + "/" + name;
        WWW www = new WWW(url);
        while (!www.isDone) { }
        yield return www;
        tex_exit = www.texture;
        www.Dispose();


    }


	void Update () {
		// Rebuilding the rectangles every frame makes the layout follow resolution changes.
		init_rect();
		if(Input.GetKeyDown(KeyCode.Escape))
		{
		
		}
		
		update_sound();
	}
	
	void update_sound()
	{
	    
	}
    
}
