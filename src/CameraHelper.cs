/*
 * Static camera helpers: an angle clamp and a rectangle of four corner points around a given
 * position, oriented to the main camera. clipPlaneAtNear sizes that rectangle from the camera's
 * field of view and aspect, then pads it by the shared heightOffset and widthOffset.
 */
using UnityEngine;

public class CameraHelper : MonoBehaviour {
	
    //=============================================
	// Support functions.
	//=============================================

    public struct ClipPlanePoints {
		public Vector3 upperLeft;
		public Vector3 upperRight;
		public Vector3 lowerLeft;
		public Vector3 lowerRight;
	}


    /// <summary>
    /// Added to the height and width computed in clipPlaneAtNear; because they are static, changing
    /// them affects every caller.
    /// </summary>
    public static float heightOffset = 1f;
    public static float widthOffset = 1f;


    /// <summary>
    /// Shifts the angle by one turn only when it lies outside ±360, then clamps it. For example,
    /// -370 with limits -20..80 becomes -10, and 400 with limits 0..30 becomes 40 and then 30.
    /// </summary>
    public static float clampAngle (float angle, float min, float max) {
		if (angle < -360){
			angle += 360;
		}
		if (angle > 360){
			angle -= 360;
		}
		return Mathf.Clamp (angle, min, max);
	}



    public static ClipPlanePoints clipPlaneAtNear(Vector3 pos)
    {
        ClipPlanePoints clipPlanePoints = new ClipPlanePoints ();
		
		// With no main camera, all four corners come back as Vector3.zero.
		if (Camera.mainCamera == null)
			return clipPlanePoints;
		
		var transform = Camera.mainCamera.transform;
		var aspect = Camera.mainCamera.aspect;
		
		var offsetPos = pos + (transform.forward * 0f);
		
		// This is negative, so nearCorner moves every corner 0.1 units back along the camera's
		// forward direction.
		var nearD = -0.1f;
						
		var halfFOV = (Camera.mainCamera.fieldOfView / 2) * Mathf.Deg2Rad;
		
		var upDirection = transform.up;
		var rightDirection = transform.right;
				
		var nearCorner = transform.forward * nearD;
		// Example with a 60° FOV and 16:9 aspect: height = -0.1·tan(30°)+1 ≈ 0.94 and width ≈
		// 0.94·1.78+1 ≈ 2.67. Because nearD is negative, the tan term makes the height slightly
		// smaller.
		var height = nearD * Mathf.Tan(halfFOV) + heightOffset;
		var width = height * aspect + widthOffset;
	
		//===================================
        // Lower Corners.
		//===================================
		    
        clipPlanePoints.lowerRight = offsetPos + (rightDirection * width);
		// Each corner is offsetPos ± right·width ± up·height, so the rectangle spans twice the
		// width and twice the height.
		clipPlanePoints.lowerRight -= upDirection * height;
		clipPlanePoints.lowerRight += nearCorner;
		
		clipPlanePoints.lowerLeft = offsetPos - (rightDirection * width);
		clipPlanePoints.lowerLeft -= upDirection * height;
		clipPlanePoints.lowerLeft += nearCorner;

		//===================================
	    // Upper Corners.
		//===================================

        clipPlanePoints.upperRight = offsetPos + (rightDirection * width);
		clipPlanePoints.upperRight += upDirection * height;
		clipPlanePoints.upperRight += nearCorner;
		
		clipPlanePoints.upperLeft = offsetPos - (rightDirection * width);
		clipPlanePoints.upperLeft += upDirection * height;
		clipPlanePoints.upperLeft += nearCorner;
        
        return clipPlanePoints;							
    }
}
