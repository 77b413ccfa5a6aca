/*
 * Runs one side tab of the map menu, identified by its action string. A click toggles
 * MAIN.action_selected between this action and empty and activates obj_action. While the tab is
 * selected, Update slides it 0.3 units right at its camera-relative height, tints it to c2 and
 * handles touch scrolling for the records or achievements list. Otherwise it slides back, restores
 * its colour and deactivates obj_action, saving first if that object was showing. OnGUI draws the
 * records list, fading rows near the screen edges.
 */
using UnityEngine;

public class map_lateral : MonoBehaviour {

	private GUISkin guiskin;
	public Color c2;
	public string action="";
	public GameObject obj_action;
	private Vector3 spos;
	private Vector3 npos;
	private SpriteRenderer sr;
	private Color c1;
	private float border = 0;
	
	public float movey;
	
	public Texture2D ico;
	
	private Vector2 scrollpos=Vector2.zero;
	
	/// <summary>
	/// Base GUI size in pixels, set in Start to a thirtieth of the screen height; records rows are
	/// 2.5 of these apart.
	/// </summary>
	private int fs=25;

	public GameObject achiv_container;
	
	public GameObject noachi;
	
	public GameObject comingsoon;
	
	/// <summary>
	/// Tab height relative to the camera, so the tab follows map scrolling in both states.
	/// </summary>
	private float csy;
	
	void Start () 
	{
		sr=GetComponent<SpriteRenderer>();
		fs=Screen.height/30;
		c1=sr.color;
		guiskin=(GUISkin)Resources.Load("guitext");
		spos=transform.position;
		csy=spos.y-Camera.main.transform.position.y;
		
		npos=spos+new Vector3(0.3f,0f,0f);
		
		num_achiv();
	}
	
	/// <summary>
	/// Counts achievements from fixed level thresholds, plus one when past MAIN.LAST_LEVEL; current
	/// level 22 passes 7, 8 and 21 for 3. It runs only from Start.
	/// </summary>
	void num_achiv()
	{
	
		int nm=0;
		
		int cl =  MAIN.current_level;
		if (cl>7)
		{
			nm++;	
		}
		
		if (cl>8)
		{
			nm++;	
		}
		
		if (cl>21)
		{
			nm++;	
		}
		
		if (cl>36)
		{
			nm++;	
		}
		
		if (cl>56)
		{
			nm++;	
		}
		
		if (cl>65)
		{
			nm++;	
		}
		
		if (cl>86)
		{
			nm++;	
		}
		
		if (cl>101)
		{
			nm++;	
		}
		
		if (cl>118)
		{
			nm++;	
		}
		
		if (cl>132)
		{
			nm++;	
		}
		
		if (cl>MAIN.LAST_LEVEL)
		{
			nm++;	
		}
		
		MAIN.n_achiv=nm;
		
	}

	void Update () 
	{
		Vector2 mb=Input.mousePosition;
		mb.y=Screen.height-mb.y;
		
		// Recomputed each frame; drags over the side borders are ignored, and OnGUI uses it as the
		// row indent.
		border=Screen.width/6;

		if (comingsoon)
		{
			if (MAIN.action_selected=="") 
			{
				comingsoon.SetActive(true);
			}
			else
			{
				comingsoon.SetActive(false);
			}
		}
		
		if (MAIN.action_selected==action) 
		{
			
			npos.y=Camera.main.transform.position.y+csy;
			
			transform.position=Vector3.Lerp(transform.position,npos,Time.deltaTime*3f);
			sr.color=Color.Lerp(sr.color,c2,Time.deltaTime);

			if (action=="settings") 
			{
				// Applies the volume setting live while the settings panel is open.
				AudioListener.volume=MAIN.volume;
			}
			else
			if (action=="records") 
			{
				// Drags only count between the side borders.
				if (Input.touchCount>0 && mb.x>border && mb.x<Screen.width-border)
				{
					// Drag speed is scaled by 12; during the frame a touch ends, movey keeps its
					// last value.
					if (Input.GetTouch(0).phase!=TouchPhase.Ended)
						movey=Input.GetTouch(0).deltaPosition.y*12f;
				}
				else
				{
					movey=Mathf.Lerp(movey,0f,Time.deltaTime*2f);
				}
				
				scrollpos.y+=movey;
				
				// Largest scroll offset, row step times LAST_LEVEL minus 6; fs 30 and 100 levels
				// give 75*94 = 7050.
				float mmove=(fs*2.5f)*(MAIN.LAST_LEVEL-6);
				
				// Past either limit the offset eases back and the momentum halves, giving a soft
				// bounce rather than a hard clamp.
				if (scrollpos.y+movey<-0.1f)
				{
					scrollpos.y=Mathf.Lerp(scrollpos.y,0f,Time.deltaTime*20f);
					movey*=0.5f;
				}
				else
				if (scrollpos.y+movey>mmove+0.1f)
				{
					scrollpos.y=Mathf.Lerp(scrollpos.y,mmove,Time.deltaTime*20f);
					movey*=0.5f;
				}

			}
			else if (action=="achiv")
			{
				if (MAIN.n_achiv>0)
				{
					if (noachi)noachi.SetActive(false);
					if (Input.touchCount>0 && mb.x>border && mb.x<Screen.width-border)
					{
						if (Input.GetTouch(0).phase!=TouchPhase.Ended)
							movey=Input.GetTouch(0).deltaPosition.y/10f;
					}
					else
					{
						movey=Mathf.Lerp(movey,0f,Time.deltaTime*2f);
					}
				
					float achv_y=achiv_container.transform.position.y+movey;
					
					float myp=Camera.main.transform.position.y-14.7f;
					
					// Only achievements beyond the first four add scroll range; 6 achievements
					// give mf 2, an upper limit 2.88 above myp.
					int mf=Mathf.Clamp(MAIN.n_achiv-4,0,MAIN.n_achiv);
					
					if (achv_y<-0.1f+myp)
					{
						achiv_container.transform.position=Vector3.Lerp(achiv_container.transform.position,new Vector3(0f,0f+myp,0f),Time.deltaTime*3f);
						movey*=0.5f;
					}
					else if (achv_y>mf*1.44f+0.1f+myp)
					{
						achiv_container.transform.position=Vector3.Lerp(achiv_container.transform.position,new Vector3(0f,mf*1.44f+myp,0f),Time.deltaTime);
						movey*=0.5f;
					}
					else
					{
						achiv_container.transform.Translate(new Vector3(0f,movey,0f));	
					}
				}
				else
				{
					if (noachi)noachi.SetActive(true);
				}
			}
			
		}
		else
		{
			if (obj_action)
			{
				// Saves once on closing: after this frame the panel is inactive, so later frames
				// skip the save.
				if (obj_action.activeInHierarchy) MAIN.SAVEDATA();
				obj_action.SetActive(false);	
			}
			
			
			spos.y=Camera.main.transform.position.y+csy;
			
			transform.position=Vector3.Lerp(transform.position,spos,Time.deltaTime*3f);
			sr.color=Color.Lerp(sr.color,c1,Time.deltaTime);
		}
	}
	
	void OnMouseDown()
	{
		// A second click on the open tab closes it, saving settings if this is the settings tab.
		if (MAIN.action_selected==action) 
		{
			if (obj_action) obj_action.SetActive(false);
			if (action=="settings") MAIN.SAVEDATA();
			MAIN.action_selected="";
		}
		else
		{
			MAIN.action_selected=action;
			if (action=="settings") 
			{
				obj_action.SetActive(true);
			}
			if (action=="achiv") 
			{
				obj_action.SetActive(true);
				MAIN.upd_achiv=true;
			}
			if (action=="world") 
			{
				obj_action.SetActive(true);
			}
			if (action=="records") 
			{
				obj_action.SetActive(true);
			}
		}
	}
	
	void OnGUI() 
	{
		GUI.skin=guiskin;
		GUI.skin.label.alignment=TextAnchor.UpperLeft;
		GUI.skin.label.fontSize=fs;
		float startY=Screen.height/5;
		if (MAIN.action_selected==action) 
		{
			if (action=="records")
			{
			for (int i=0;i<MAIN.records.Count;i++)
			{
				float mm=0;
				float pos=startY*1.2f+(i*(fs*2.5f))-scrollpos.y;
				float ss=Screen.height-Screen.height/6;
				
				// mm fades rows inside the top or bottom band from 0 (opaque) towards 1; rows at 1
				// or more are skipped entirely.
				if (pos-Screen.height/12<Screen.height/5.5f)
				{

					mm=1f-((pos-Screen.height/12)/(Screen.height/5.5f));
				}
				else
				if (pos+Screen.height/8>ss)
				{
					// Reaches 1 when the row plus an eighth of the screen height meets the screen
					// bottom.
					mm=1f-((Screen.height-(pos+Screen.height/8)))/(Screen.height-ss);
				}

				
				if (mm>=1f) continue;
				
				float record=(float)MAIN.records[i];
				
				// The icon tint comes from the row index alone, so each rank keeps the same colour
				// across frames.
				GUI.color=new Color(Mathf.Abs(Mathf.Sin(i/9.85f)),Mathf.Abs(-Mathf.Cos(i/31.02f)),Mathf.Abs(Mathf.Sin(i/2f)*Mathf.Cos(i*0.53f)),0.3f-(mm*0.7f));
				
				GUI.DrawTexture(new Rect(border*1.5f,pos,fs*2,fs*2),ico,ScaleMode.ScaleToFit);
				
				GUI.color=new Color(0f,0f,0f,0.8f-(mm*1.5f));
				GUI.skin.label.alignment=TextAnchor.MiddleCenter;
				GUI.skin.label.fontSize=Mathf.RoundToInt(fs/1.6f);
				GUI.Label(new Rect(border*1.5f,startY*1.2f+(i*(fs*2.5f))-scrollpos.y,fs*2,fs*2),(i+1).ToString());
				
				GUI.skin.label.alignment=TextAnchor.MiddleLeft;
				GUI.skin.label.fontSize=Mathf.RoundToInt(fs/1.2f);
				GUI.color=new Color(0.3f,0.3f,0.3f,1f-(mm*1.9f));
				
				
				// Score shown without decimals, passed through MAIN.migliaia for display.
				GUI.Label(new Rect(border*1.5f+fs*3,startY*1.2f+(i*(fs*2.5f))-scrollpos.y,Screen.width-border*3f,fs*2),MAIN.migliaia(record.ToString("f0")));
			
			}
			}
		}
	
	}
}
