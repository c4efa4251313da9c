/*
 * Screen wipe that slides a panel across the camera, runs a scene load or a callback while the
 * view is covered, then slides off. Static current holds the running wipe, and next holds at most
 * one waiting request. When a wipe finishes closing, it promotes next and opens it. Each wipe
 * moves through WAITING, OPENING, OPEN and CLOSING, and Update advances only the instance that is
 * current, stepping its EaseGfx tween each frame.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using System;
using System.Collections;

public class TransitionCanvas : MonoBehaviour
{
		public enum State { WAITING,OPENING,OPEN,CLOSING }
		public enum Type { SCENE,METHOD,METHOD_DELAYED }
		public const int IN_DELAY=20;
		public const int OUT_DELAY=10;
	
		public Image blankFill;
		public Image front, back, loading;

		[HideInInspector]
		public State state;

		[HideInInspector]
		public Type type;
		
		private EaseGfx gfx;
		
		private Vector3 openPos;
		private Vector3 leftPos;
		private Vector3 rightPos;
		private Vector3 zero;
	
		private float blankWidth;	
		private float frontWidth;
		private float backWidth;

		public static GameObject prefab;
		public static TransitionCanvas current=null;
		public static TransitionCanvas next=null;
	
		[HideInInspector]
		public string scene;
		[HideInInspector]
		public UnityAction call;

		private AsyncOperation asyncOp;
	
		public static void ToScene(string scene,UnityAction fallback=null)
		{
				TransitionCanvas tc=CreateTransition(Type.SCENE);
				tc.scene=scene;
				tc.call=fallback;
		}		
	
		public static void ToMethod(UnityAction call)
		{
				TransitionCanvas tc=CreateTransition(Type.METHOD);
				tc.call=call;
		}
	
		public static void ToMethodDelayed(UnityAction call)
		{
				TransitionCanvas tc=CreateTransition(Type.METHOD_DELAYED);
				tc.call=call;
		}
	
		/// <summary>
		/// Every wipe is a fresh copy of prefab marked DontDestroyOnLoad, so it survives the scene
		/// change it triggers. If nothing is running it opens at once; otherwise it becomes next.
		/// </summary>
		private static TransitionCanvas CreateTransition(Type type)
		{
				GameObject go=(GameObject)Instantiate(prefab);
				DontDestroyOnLoad(go);
				TransitionCanvas tc=go.GetComponent<TransitionCanvas>();
				tc.InitPos();
				tc.type=type;
				tc.state=State.WAITING;
				
				if(current!=null)
				{
						// A newer request replaces the one still waiting.
						if(next!=null)
								Destroy(next.gameObject);
						next=tc;
				}
				else
				{
						current=tc;
						current.Open();
				}				
				return tc;
		}
	
		/// <summary>
		/// Front sits just right of the blank fill and back just left of it. leftPos shifts
		/// everything left by the blank plus front widths, so the front's right edge lands on the
		/// fill's left edge. rightPos shifts the back fully past the right edge. The z offset of 1
		/// puts the canvas one unit along z from the main camera.
		/// </summary>
		public void InitPos()
		{						
				CameraControl.FitCameraSize(blankFill,1);
				
				blankWidth=blankFill.rectTransform.sizeDelta.x;
				frontWidth=front.rectTransform.sizeDelta.x;
				backWidth=back.rectTransform.sizeDelta.x;

				front.transform.localPosition=new Vector3(blankWidth*0.5f+frontWidth*0.5f,0);
				back.transform.localPosition=new Vector3((0-blankWidth*0.5f-backWidth*0.5f),0);

				zero=Camera.main.transform.position;
				leftPos=zero+new Vector3((0-blankWidth-frontWidth),0,1);
	
				openPos=zero+new Vector3(0,0,1);
				rightPos=openPos+new Vector3(blankWidth+backWidth,0);
				transform.position=leftPos;
		}
	
		public void Open()
		{
				state=State.OPENING;
				transform.localPosition=leftPos;
				gfx=new EaseGfx(gameObject,openPos,new EaseGfx.Ease(Easing.Linear),IN_DELAY,EaseGfx.Transit.POSITION);
				SoundManager.PlaySound("whoosh",0.5f);
				loading.enabled=false;
		}
	
		public void Close()
		{
				// Positions are worked out again because Camera.main can be a different camera
				// after a scene load.
				InitPos();
				state=State.CLOSING;
				transform.localPosition=openPos;
				gfx=new EaseGfx(gameObject,rightPos,new EaseGfx.Ease(Easing.Linear),OUT_DELAY,EaseGfx.Transit.POSITION);
		}
	
		void Update()
		{
				if(current==this)
				{
						switch(state)
						{
								case State.OPENING:
										if(gfx.active)
										{
												if(FrameSkip.yes)
														return;
												gfx.Main();
										}
										else
										{
												state = State.OPEN;
												switch(type)
												{
														// METHOD closes right after the callback.
														// METHOD_DELAYED stays OPEN, and the OPEN state
														// below has no case for it.
														case Type.METHOD:
																call();
																Close();
																break;
														case Type.METHOD_DELAYED:
																call();
																break;
														case Type.SCENE:
															if(Application.CanStreamedLevelBeLoaded(scene))
															{
																loading.enabled=true;
																
																//////track screen view/////////
																string screenName = scene;
																if ( scene == "Main")
																{
																		// Levels are grouped in tens. Level 23 gives
																		// "Start Level: 20-29". Level 5 gives "1-9". The
																		// end is capped at levelCount.
																		int levelGroupSize = 10;
																		int levelGroup = LevelSelectUI.LEVEL_NUM_LOOKUP[GameController.selectedLevel.name] / levelGroupSize;
																		int startingLevelNum = levelGroup< 1 ? 1 : levelGroup*levelGroupSize;
																		// With 45 levels, level 42 gives group 4, start 40,
																		// and end min(49, 45) = 45.
																		int endingLevelNum = Mathf.Min((levelGroup+1) * levelGroupSize -1, LevelSelectUI.levelCount);
																		screenName = "Start Level: " + startingLevelNum + "-" + endingLevelNum;
																}
																GameServices.TrackScreenView(screenName);

																// clear out previous levels stuff
																Resources.UnloadUnusedAssets();
																System.GC.Collect();
																// StartCoroutine runs LoadLevel up to its first
																// yield at once, so asyncOp is assigned before the
																// OPEN state reads it.
																StartCoroutine("LoadLevel");
																state=State.OPEN;
															}
															else
															{
																// A scene that can't be loaded still closes the
																// wipe, after running the fallback given to ToScene.
																Debug.Log("cannot load scene: "+scene+" - is it included in the build?");
																if(call!=null)
																		call();
																Close();
															}
															break;
												}
												
										}
										break;
								case State.OPEN:
										switch(type)
										{
												case Type.SCENE:
														// Closes once the load is done and the loaded
														// level's name matches the target scene.
														if(asyncOp.isDone && Application.loadedLevelName==scene)
														{
																Close();
														}											
														break;
										}
										break;
								case State.CLOSING:
										if(gfx.active)
										{
												if(FrameSkip.yes)
														return;
												gfx.Main();
										}
										else
										{
												// Closing hands the screen to the queued wipe, if
												// there is one, then destroys this one.
												transform.localPosition=leftPos;
												current=next;
												next=null;
												if(current!=null)
												{
														current.Open();
												}
												
												Destroy(gameObject);
										}
										break;
						}
				}
		}
	
		private IEnumerator LoadLevel() {
				asyncOp = Application.LoadLevelAsync(scene);
				yield return asyncOp;
		}

}
