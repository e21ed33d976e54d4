/*
 * Steps through a fixed series of angles, one per call to nextPosition, and announces each as a
 * string through the AngleRotation event. Once the series is used up, the next call emits no
 * angle, resets the counter and raises EndPanorama with true. The position counter is the only
 * state kept between calls.
 */
using System;
using System.Runtime.CompilerServices;
namespace WComp.Beans
{
	[BeanAttribute( Category = "QuaneroTracker" )]
	public class BeanPanorama
	{
	  private int MIN = 50;
	  private int NB_POS_MAX = 5;
	  private int STEP = 50;
	  private int position;
	  
	 public void nextPosition(){
	  	if(position < NB_POS_MAX){
	  		// With MIN 50 and STEP 50, positions 0 to 4 emit "50", "100", "150", "200" and "250".
	  		// The sixth call takes the else branch instead.
	  		FireAngleEvent((MIN + (STEP * position)).ToString());
	  		position ++;
	  	}else{
	  		position = 0;
	  		FireEndPanoramaEvent(true);
	  	}
	  }
	 
	 public delegate void AngleValueEventHandler(string angle);
	 private AngleValueEventHandler angleRotationHandlers ;

     public event AngleValueEventHandler AngleRotation {
         // The Synchronized accessors lock the instance, so concurrent subscribe and unsubscribe
         // calls cannot lose a handler.
         [MethodImpl(MethodImplOptions.Synchronized)]
         add { angleRotationHandlers += value; }
         [MethodImpl(MethodImplOptions.Synchronized)]
         remove { angleRotationHandlers -=value; }
     }

     private void FireAngleEvent(String angle) {
         if (angleRotationHandlers != null) {
         angleRotationHandlers(angle);
         }
     }
	 
	   public delegate void EndPanoramaEventHandler(bool OK);
	 private EndPanoramaEventHandler endPanoramaHandlers ;

     public event EndPanoramaEventHandler EndPanorama {
     	[MethodImpl(MethodImplOptions.Synchronized)]
     	add { endPanoramaHandlers += value; }
     	[MethodImpl(MethodImplOptions.Synchronized)]
     	remove { endPanoramaHandlers -= value; }
     }

     private void FireEndPanoramaEvent(Boolean OK) {
     	if (endPanoramaHandlers != null) {
     		endPanoramaHandlers(OK);
     	}
     }
	}
}
