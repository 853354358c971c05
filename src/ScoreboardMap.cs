/*
 * Moves a map icon along one of nine iTween paths, chosen by scene number, once the page animation
 * finishes, and snaps it to the path's end if the scoreboard tally is skipped or the page
 * transitions out first. Start parks the icon at its destination, loads the paths and builds the
 * MoveTo options; Update starts the move once and handles the skip; endIconMove and moveToEnd end
 * it. A page-flip sound method alternates between two sounds on successive calls.
 */
using UnityEngine;
using System.Collections;

public class ScoreboardMap : MonoBehaviour
{
    //public variables
    public GameObject moveIcon;
    public Transform[] destinations;

    //hashtable for icon's move path
    private Hashtable moveHash;
    private int currentPath;
    private Vector3[][] paths = new Vector3[9][];
    private float moveTime = 4.0f;

    private bool startedMove = false;
    private bool atDestination = false;

    private Scoreboard scoreboard;



    void Start()
    {
        scoreboard = GetComponent<Scoreboard>();
        Messenger.AddListener(ListenerNames.TRANSITION_OUT, moveToEnd);

        //level -1 to account for index
		currentPath = Mathf.Clamp((GameManager.currentScene - 1), 0, 8);
        // currentPath is the scene minus one, clamped to 0..8, so scene 0 uses path 0 and scene 12
        // uses path 8; the icon is parented at that destination.
        moveIcon.transform.parent = destinations[currentPath];
        moveIcon.transform.position = destinations[currentPath].position;
        moveIcon.transform.rotation = destinations[currentPath].rotation;

        paths[0] = iTweenPath.GetPath("path0");
        paths[1] = iTweenPath.GetPath("path1");
        paths[2] = iTweenPath.GetPath("path2");
        paths[3] = iTweenPath.GetPath("path3");
        paths[4] = iTweenPath.GetPath("path4");
        paths[5] = iTweenPath.GetPath("path5");
        paths[6] = iTweenPath.GetPath("path6");
        paths[7] = iTweenPath.GetPath("path7");
        paths[8] = iTweenPath.GetPath("path8");

        // Options for iTween.MoveTo: a linear 4 s trip, named MapIconMove so Update and moveToEnd
        // can stop it, calling endIconMove on this object when done.
        moveHash = new Hashtable();
        moveHash.Add("path", paths[currentPath]);
        moveHash.Add("time", moveTime);
        moveHash.Add("oncompletetarget", gameObject);
        moveHash.Add("name", "MapIconMove");
        moveHash.Add("oncomplete", "endIconMove");
        moveHash.Add("easetype", iTween.EaseType.linear);

		pageDownEndSound = GameManager.audioAssets.pageFlip_Down_End;
		pageUpStartSound = GameManager.audioAssets.pageFlip_Up_Start;

    }//start



    void Update()
    {
        // startedMove makes the move start once, on the first frame the page animation is not
        // playing.
        if (!animation.isPlaying && !startedMove)
        {
            startedMove = true;
            //Attempt to off-set icon going to first position
            Instantiate(GameManager.commonAssets.collectionParticle, paths[currentPath][0], Quaternion.identity);
            moveIcon.transform.position = paths[currentPath][0];
            iTween.MoveTo(moveIcon, moveHash);
        }



        //skip to end of path if Scoreboard.cs has been skipped
        if (scoreboard.skipped && !atDestination)
        {
            // atDestination keeps the snap and particle to one time.
            atDestination = true;
            iTween.StopByName("MapIconMove");
            moveIcon.transform.position = paths[currentPath][paths[currentPath].Length - 1];
            Instantiate(GameManager.commonAssets.collectionParticle, moveIcon.transform.position, Quaternion.identity);
        }

    }//update



    void endIconMove()
    {
        atDestination = true;
    }

    /// <summary>
    /// Listener for TRANSITION_OUT: an unfinished move is stopped and the icon placed at the path's
    /// last point.
    /// </summary>
    void moveToEnd()
    {
        if (!atDestination)
        {
            iTween.StopByName("MapIconMove");
            moveIcon.transform.position = paths[currentPath][paths[currentPath].Length - 1];
        }
    }

    void OnDestroy()
    {
        // Undoes the registration made in Start.
        Messenger.RemoveListener(ListenerNames.TRANSITION_OUT, moveToEnd);
    }

    #region AUDIO
    private AudioClip[] pageUpStartSound;
    private AudioClip[] pageDownEndSound;

    /// <summary>
    /// playEnd starts true, so the first call plays a down-end sound, the next an up-start sound,
    /// and so on alternately.
    /// </summary>
    bool playStart = false;
    bool playEnd = true;

    void transitionPageDownEndSound()
    {
        if(playEnd)
        {
            audio.clip = pageDownEndSound[Random.Range(0, pageDownEndSound.Length)];
            audio.Play();

            playEnd = false;
            playStart = true;
        }
        else if(playStart)
        {
            audio.clip = pageUpStartSound[Random.Range(0, pageUpStartSound.Length)];
            audio.Play();

            playEnd = true;
            playStart = false;
        }
    }
    #endregion
}//scoreboardmap
