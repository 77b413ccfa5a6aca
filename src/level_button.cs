/*
 * Shows one level icon on a scrolling map: it drifts slowly, fades near the top and bottom of the
 * screen, and opens a level message when clicked. Start reads MAIN.current_level once to dim
 * locked levels and finds the shadow and skull children. Update then animates the icon and handles
 * clicks while MAIN.action_selected is empty, or fades the icon out while a side panel is open.
 * forcea links the two states, so the icon fades back in afterwards.
 */
using UnityEngine;

public class level_button : MonoBehaviour {

	/// <summary>
	/// Position at Start; the visibility check, the fade bands and the click distance all use this
	/// rather than the drifted position.
	/// </summary>
	private Vector2 mypos;	
	public string to_level;
	public TextMesh textmesh;
	private Color c;
	public GameObject mess;
	private SpriteRenderer sr;
	private SpriteRenderer sr_shad;
	private SpriteRenderer sr3;
	private SpriteRenderer sr_skull;
	/// <summary>
	/// Alpha subtracted from every fade result; it is 0.75 for locked levels so they stay faint.
	/// </summary>
	private float menoa = 0f;
	private float drift_angle;
	/// <summary>
	/// Level set on mouse press; a release opens the level only when it matches, so a press that
	/// began elsewhere does not count.
	/// </summary>
	private string pressed = "";
	/// <summary>
	/// Extra alpha reduction left over from a panel fade-out; it decays at 2 per second back on the
	/// map, giving a fade-in.
	/// </summary>
	private float forcea;


	void Start () {

		name=to_level;
		mypos=transform.position;
		
		drift_angle=Random.Range(0f,360f);
		
		sr=GetComponent<SpriteRenderer>();
		
		// to_level must parse as an integer here, including "-1".
		if (MAIN.current_level<int.Parse(to_level))
		{
			sr.color=sr.color/2.4f;
			menoa=0.75f;
		}
			
		foreach(Transform child in transform)
		{
			if (child.name=="shad")
			{
				sr_shad=child.GetComponent<SpriteRenderer>();
			}
			if (child.name=="skull")
			{
				sr_skull=child.GetComponent<SpriteRenderer>();
			}
		}
		
		if (to_level!="-1")
		{
			// Every fifth level shows its number only when it has no skull child.
			if (int.Parse(to_level)%5!=0)
			{
				textmesh.text=to_level;
			}	
			else
			{
				if (sr_skull)
				{
					textmesh.text="";
				}
				else
				{
					textmesh.text=to_level;	
				}
			}
		}
		else
		{
			textmesh.text="";	
		}
	}

	void Update () 
	{
	
		if (MAIN.action_selected=="")
		{
			drift_angle+=Time.deltaTime/2f;
			
			if (forcea>0f)
			{
				forcea-=Time.deltaTime*2f;
			}

			transform.Translate(new Vector3(Mathf.Sin(drift_angle)*4.5f,Mathf.Cos(drift_angle),0f)*(Time.deltaTime/100));
		
			Vector2 camov = Camera.main.transform.position;	
			
			// Icons more than 10 units above or below the camera are neither refaded nor
			// clickable.
			if (mypos.y>=camov.y-10f && mypos.y<=camov.y+10)
			{

						Vector2 screenPosition = Camera.main.WorldToScreenPoint(new Vector3(mypos.x,mypos.y,9f));
						// Flipped so y counts from the top, matching the fade bands and the
						// flipped mouse position.
						screenPosition.y=Screen.height-screenPosition.y;
						
						if (screenPosition.y<Screen.height/8+Screen.height/8)
						{
							Color c=sr.color;
							// Top band, above a quarter of the height: with height 800, y=150
							// gives (150-100)/100 = 0.5 before menoa and forcea.
							c.a=((screenPosition.y-Screen.height/8)/(Screen.height/8))-menoa-forcea;
				
							textmesh.color=new Color(0f,0f,0f,c.a);
							sr.color=c;
							sr_shad.color=new Color(0f,0f,0f,c.a/2.8f);
							if (sr_skull)sr_skull.color=new Color(0.35f,0.35f,0.35f,c.a/2.8f);
				
						}
						else
						if (screenPosition.y>Screen.height-(Screen.height/10)-Screen.height/8)
						{
							Color c=sr.color;
							// Mirrors the top band: with height 800 it starts below 620, and y=670
							// gives 1-(670-720+100)/100 = 0.5.
							c.a=1f-((screenPosition.y-(Screen.height-(Screen.height/10))+Screen.height/8)/(Screen.height/8))-menoa-forcea;
				
							textmesh.color=new Color(0f,0f,0f,c.a);
							sr.color=c;
							sr_shad.color=new Color(0f,0f,0f,c.a/2.8f);
							if (sr_skull)sr_skull.color=new Color(0.35f,0.35f,0.35f,c.a/2.8f);
				
						}
						else
						{
							Color c=sr.color;
							c.a=1f-menoa-forcea;
							
							textmesh.color=new Color(0f,0f,0f,c.a);
							sr.color=c;
							sr_shad.color=new Color(0f,0f,0f,c.a/2.8f);	
							if (sr_skull)sr_skull.color=new Color(0.35f,0.35f,0.35f,c.a/2.8f);
						}
						
				if (Input.GetMouseButtonDown(0))
				{
							Vector2 mb=Input.mousePosition;
							mb.y=Screen.height-mb.y;	
							float dis=Vector2.Distance(screenPosition,mb);
							// A press counts within 40 pixels of the icon's screen centre.
							if (dis<40f)
							{
								pressed=to_level;
							}
			
				}
				
				if (Input.GetMouseButtonUp(0))
				{
				
					if (to_level!="-1")
					{
							Vector2 mb=Input.mousePosition;
							mb.y=Screen.height-mb.y;	
							float dis=Vector2.Distance(screenPosition,mb);
							
						if (dis<40f)
						{
							if (pressed==to_level) 
							{
								int lv=int.Parse(to_level);
								if (MAIN.current_level>=lv)
								{
									if (lv<=MAIN.LAST_LEVEL)
									if (MAIN.vite>0)
									{						
										// Icons faded near the edges cannot be opened.
										if (sr.color.a>0.3f)
										{
											if (!MAIN.viewing_level)
											{
												MAIN.curr_map_y=Camera.main.transform.position.y;
												MAIN.viewing_level=true;
												GameObject m=(GameObject)Instantiate(mess,Vector3.zero,Quaternion.identity);
												message me=m.GetComponent<message>();
												me.mex="Level "+to_level+"\n@record\n\nPLAy";
												me.action="clicktolevel";
												me.appare=true;
												me.hei=7;
												me.to_level=to_level;
												Camera.main.GetComponent<cam_menu>().stop_scroll=true;
											}
										}
									}			
								}
							}
						}
						
						pressed="";
					}
				}
			}
			
		}
		else
		{
						Color c=sr.color;
						if (c.a>0f)
						{
							c.a-=Time.deltaTime*2;
						}
						// Keeps forcea equal to the faded amount, so returning to the map resumes
						// from the same alpha.
						forcea=1-c.a;
						textmesh.color=new Color(0f,0f,0f,c.a);
						sr.color=c;
						sr_shad.color=new Color(0f,0f,0f,c.a/2.8f);	
						if (sr_skull)sr_skull.color=new Color(0.35f,0.35f,0.35f,c.a/2.8f);			

		}
	}
}
