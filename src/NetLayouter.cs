/*
 * Builds a rectangular net of rope segments as nested rings, then lets segments be switched on one
 * at a time during play. Start runs GenerateLevel once. GenerateLevel first computes a corner pair
 * and segment counts for each ring, then spawns the ring edges, the diagonal corner pieces and a
 * vertical middle line from those tables. Only the outermost ring and the middle line start
 * visible, and every other segment is disabled and kept in inactiveSegments until
 * ActivateNetSegment moves a random one into activeSegments. Each frame Update recolours the next
 * active segment, and each full pass over that list switches the colour between green and blue.
 */
using System.Collections.Generic;
using UnityEngine;

public class NetLayouter : MonoBehaviour {
    public RopeSegment NetSeg;
    public RopeSegment NetSegDiag;
    public int SegLength;
    public int LevelNumber = 1;
    public int LevelSpearation;
    public GameObject StartPoint;
    public GameObject EndPoint;
    public GameObject NetCollec;
    /// <summary>
    /// Entry i holds the horizontal (x) and vertical (y) segment counts of ring i, filled by
    /// PrepareArrayForLevelGeneration.
    /// </summary>
    public List<Vector2> nbOfSegsPerLevel = new List<Vector2>();
    /// <summary>
    /// Corners are stored in pairs: index 2i is the top-left and 2i+1 the bottom-right corner of
    /// ring i, with ring 0 taken from StartPoint and EndPoint.
    /// </summary>
    public List<Vector3> levelPoints = new List<Vector3>();
    public List<RopeSegment> inactiveSegments = new List<RopeSegment>();
    public List<RopeSegment> activeSegments = new List<RopeSegment>();
    /// <summary>
    /// Both counts are captured in Start after generation; ActivateNetSegment then keeps
    /// NumberOfInactiveSegments current.
    /// </summary>
    public int NumberOfInactiveSegments;
    public int MaxNumberOfSegements;
    /// <summary>
    /// Index of the active segment recoloured last; it starts at -1 so the first Update colours
    /// index 0.
    /// </summary>
    private int segmentCounter = -1;
    private Color defaultColor;
    private int colorModeFlip = 0;

  // Use this for initialization
  void Start () {
    segmentCounter = -1;
    colorModeFlip = 0;
    GenerateLevel();
    NumberOfInactiveSegments = inactiveSegments.Count;
    MaxNumberOfSegements = NumberOfInactiveSegments;
    // If no object named NetTextParticle exists, the lookup throws, the exception is swallowed and
    // netTextPS stays null, which ActivateNetSegment checks before playing it.
    try {
      netTextPS = GameObject.Find ("NetTextParticle").GetComponent<ParticleSystem> ();
    } catch {
    }
	}

  private ParticleSystem netTextPS;

	// Update is called once per frame
	void Update () {
    segmentCounter = DoSegmentColoring( segmentCounter, colorModeFlip, defaultColor );
    // The mode flips only when the sweep has wrapped to index 0, so each full pass paints every
    // active segment one colour before the next pass uses the other. With no active segments the
    // index is 0 every frame, so the mode flips each frame.
    if (segmentCounter == 0)
      colorModeFlip = 1 - colorModeFlip;
  }

  /// <summary>
  /// The three creators read levelPoints and nbOfSegsPerLevel, so the tables must be built first.
  /// The lists are only appended to, so this is meant to run once.
  /// </summary>
  void GenerateLevel() {
    PrepareArrayForLevelGeneration();
    createRectangleLines();
    createDiagonalLines();
    createMiddleLine();
  }

  void PrepareArrayForLevelGeneration() {
    levelPoints.Add(StartPoint.transform.position);
    levelPoints.Add(EndPoint.transform.position); 
    int level = 1;
    int previousLevel = 0;
    // Each ring is derived from the previous ring's pair, so previousLevel always equals level -
    // 1.
    while (level < LevelNumber) {
      Vector3 point1 = ComputeSubLevelPoints(levelPoints[previousLevel*2], true);
      Vector3 point2 = ComputeSubLevelPoints(levelPoints[previousLevel*2+1], false);
      // If the inset is large enough for the corners to cross, these swaps keep point1 as top-left
      // (smaller x, larger y) and point2 as bottom-right, which the spawning loops rely on.
      if (point1.x > point2.x) {
        float temp = point1.x;
        point1.x = point2.x;
        point2.x = temp;
      }
      if (point1.y < point2.y) {
        float temp = point1.y;
        point1.y = point2.y;
        point2.y = temp;
      }
      levelPoints.Add(point1);
      levelPoints.Add(point2);
      level++;
      previousLevel++;
    }
    // Prepare array witn number of segments per level
    for (int i = 0; i < LevelNumber; i++) {
      // Counts are floored, so any leftover length shorter than SegLength is left uncovered.
      // Example: corners (0,10) and (20,0) with SegLength 2 give 10 horizontal and 5 vertical
      // segments.
      int horizontalSegs = Mathf.FloorToInt(Mathf.Abs(levelPoints[i*2].x - levelPoints[i*2+1].x) / SegLength);
      int verticalSegs = Mathf.FloorToInt(Mathf.Abs(levelPoints[i*2].y - levelPoints[i*2+1].y) / SegLength);
      nbOfSegsPerLevel.Add(new Vector2(horizontalSegs, verticalSegs));
    }
  }

  /// <summary>
  /// Moves a corner inward by LevelSpearation segment lengths on both axes: a start (top-left)
  /// corner goes right and down, an end corner goes left and up. Example: an offset of 2 turns
  /// (0,10) and (20,0) into (2,8) and (18,2). Results are floored to whole units.
  /// </summary>
  Vector3 ComputeSubLevelPoints(Vector3 point, bool isStartPoint) {
    int offset = LevelSpearation * SegLength;
    int newX = Mathf.FloorToInt(point.x - offset);
    int newY = Mathf.FloorToInt(point.y + offset);
    if (isStartPoint) {
      newX = Mathf.FloorToInt(point.x + offset);
      newY = Mathf.FloorToInt(point.y - offset);
    }
    return new Vector3(newX, newY, point.z);
  }

  void createRectangleLines () {
    for (int i = 0; i < LevelNumber; i++) {
      int j = 0;
      // One pair per horizontal count: the top edge grows rightwards from the top-left corner
      // (rotated 90) and the bottom edge grows leftwards from the bottom-right corner (rotated
      // 270).
      while (j < nbOfSegsPerLevel[i].x) {
        float x = (levelPoints[i*2].x + (j*SegLength));
        float y = (levelPoints[i*2].y);
        float z = levelPoints[i*2].z;
        Vector3 position = new Vector3(x, y, z);
        RopeSegment netSeg = Instantiate (NetSeg, position, Quaternion.Euler(0, 0, 90)) as RopeSegment;
        netSeg.gameObject.layer = LayerMask.NameToLayer("NetLayerH");
        netSeg.GetComponent<SpriteRenderer>().color = Color.green;
        // Only ring 0 starts visible; inner rings are disabled and pooled for ActivateNetSegment.
        if (i != 0) {
          netSeg.gameObject.SetActive(false);
          inactiveSegments.Add(netSeg);
        } else {
          activeSegments.Add(netSeg);
        }
        netSeg.transform.parent = NetCollec.transform;
        // down
        x = (levelPoints[i*2+1].x - (j*SegLength));
        y = (levelPoints[i*2+1].y);
        z = levelPoints[i*2+1].z;
        position = new Vector3(x, y, z);
        netSeg = Instantiate (NetSeg, position, Quaternion.Euler(0, 0, 270)) as RopeSegment;
        netSeg.gameObject.layer = LayerMask.NameToLayer("NetLayerH");
        netSeg.GetComponent<SpriteRenderer>().color = Color.green;
        if (i != 0) {
          netSeg.gameObject.SetActive(false);
          inactiveSegments.Add(netSeg);
        } else {
          activeSegments.Add(netSeg);
        }
        netSeg.transform.parent = NetCollec.transform;
        j++;
      }

      int k = 0;
      // The left edge runs down from the top-left corner (rotation 0) and the right edge runs up
      // from the bottom-right corner (rotation 180).
      while (k < nbOfSegsPerLevel[i].y) {
        float x = (levelPoints[i*2].x);
        float y = (levelPoints[i*2].y - (k*SegLength));
        float z = levelPoints[i*2].z;
        Vector3 position = new Vector3(x, y, z);
        RopeSegment netSeg = Instantiate (NetSeg, position, Quaternion.Euler(0, 0, 0)) as RopeSegment;
        netSeg.gameObject.layer = LayerMask.NameToLayer("NetLayerV");
        netSeg.GetComponent<SpriteRenderer>().color = Color.green;
        if (i != 0) {
          netSeg.gameObject.SetActive(false);
          inactiveSegments.Add(netSeg);
        } else {
          activeSegments.Add(netSeg);
        }
        netSeg.transform.parent = NetCollec.transform;
        // up
        x = (levelPoints[i*2+1].x);
        y = (levelPoints[i*2+1].y + (k*SegLength));
        z = levelPoints[i*2+1].z;
        position = new Vector3(x, y, z);
        netSeg = Instantiate (NetSeg, position, Quaternion.Euler(0, 0, 180)) as RopeSegment;
        netSeg.gameObject.layer = LayerMask.NameToLayer("NetLayerV");
        netSeg.GetComponent<SpriteRenderer>().color = Color.green;
        if (i != 0) {
          netSeg.gameObject.SetActive(false);
          inactiveSegments.Add(netSeg);
        } else {
          activeSegments.Add(netSeg);
        }
        netSeg.transform.parent = NetCollec.transform;
        k++;
      }
    }
    // This reads the green that was just assigned; an empty outer ring leaves defaultColor unset.
    if ( activeSegments.Count != 0 ) {
      defaultColor = activeSegments[0].GetComponent<SpriteRenderer>().color;
    }
  }

  /// <summary>
  /// Adds a vertical line at the middle of ring 0, with as many segments as that ring's vertical
  /// edges, and always starts it active. The count is a float, so the division is not truncated:
  /// SegLength 2 with 9 horizontal segments puts the line at start x + 9.
  /// </summary>
  void createMiddleLine() {
    int i = 0;
    while (i < nbOfSegsPerLevel[0].y) {
      float middleXCoordinate = levelPoints[0].x + (SegLength * nbOfSegsPerLevel[0].x / 2);
      float y = levelPoints[0].y - (i*SegLength);
      float z = levelPoints[0].z;
      Vector3 position = new Vector3(middleXCoordinate, y, z);
      RopeSegment netSeg = Instantiate (NetSeg, position, Quaternion.Euler(0, 0, 0)) as RopeSegment;
      netSeg.gameObject.layer = LayerMask.NameToLayer("NetLayerV");
      netSeg.GetComponent<SpriteRenderer>().color = Color.green;
      activeSegments.Add(netSeg);
      netSeg.transform.parent = NetCollec.transform;
      i++;
    }
  }

  /// <summary>
  /// Adds four diagonal pieces, one at each corner of ring i, for every ring except the innermost.
  /// Because the inset is equal on both axes, each next-ring corner lies on a 45 degree line from
  /// this ring's corner. All pieces begin inactive.
  /// </summary>
  void createDiagonalLines() {
    for (int i = 0; i < (LevelNumber -1); i++) {
      float topLeftX = levelPoints[i*2].x;
      float topLeftY = levelPoints[i*2].y;
      float z = levelPoints[i*2].z;
      float bottomRightX = levelPoints[i*2+1].x;
      float bottomRightY = levelPoints[i*2+1].y;

      Vector3 position = new Vector3(topLeftX, topLeftY, z);
      RopeSegment netSeg = Instantiate (NetSegDiag, position, Quaternion.Euler(0, 0, 45)) as RopeSegment;
      netSeg.gameObject.layer = LayerMask.NameToLayer("NetLayer45");
      netSeg.GetComponent<SpriteRenderer>().color = Color.green;
      netSeg.gameObject.SetActive(false);
      inactiveSegments.Add(netSeg);
      netSeg.transform.parent = NetCollec.transform;

      position = new Vector3(topLeftX, bottomRightY, z);
      netSeg = Instantiate (NetSegDiag, position, Quaternion.Euler(0, 0, 135)) as RopeSegment;
      netSeg.gameObject.layer = LayerMask.NameToLayer("NetLayer135");
      netSeg.GetComponent<SpriteRenderer>().color = Color.green;
      netSeg.gameObject.SetActive(false);
      inactiveSegments.Add(netSeg);
      netSeg.transform.parent = NetCollec.transform;

      position = new Vector3(bottomRightX, topLeftY, z);
      netSeg = Instantiate (NetSegDiag, position, Quaternion.Euler(0, 0, 315)) as RopeSegment;
      netSeg.gameObject.layer = LayerMask.NameToLayer("NetLayer135");
      netSeg.GetComponent<SpriteRenderer>().color = Color.green;
      netSeg.gameObject.SetActive(false);
      inactiveSegments.Add(netSeg);
      netSeg.transform.parent = NetCollec.transform;

      position = new Vector3(bottomRightX, bottomRightY, z);
      netSeg = Instantiate (NetSegDiag, position, Quaternion.Euler(0, 0, 225)) as RopeSegment;
      netSeg.gameObject.layer = LayerMask.NameToLayer("NetLayer45");
      netSeg.GetComponent<SpriteRenderer>().color = Color.green;
      netSeg.gameObject.SetActive(false);
      inactiveSegments.Add(netSeg);
      netSeg.transform.parent = NetCollec.transform;
    }
  }

  /// <summary>
  /// Advances to the next active segment, wrapping past the last index to 0. It paints that segment
  /// green for mode 0, blue for mode 1 and defaultColor otherwise, then returns the index painted,
  /// or 0 when the list is empty.
  /// </summary>
  int DoSegmentColoring( int segment, int colorMode, Color defaultColor ) {
    segment++;
    if (segment > activeSegments.Count - 1)
      segment = 0;
    if (activeSegments.Count == 0)
      return 0;
    try {
      var spriterRenderer = activeSegments [segment].GetComponent<SpriteRenderer> ();
      switch (colorMode) {
      case 0: {
          spriterRenderer.color = Color.green;
          break;
        }
      case 1: {
          spriterRenderer.color = Color.blue;
          break;
        }
      default:
        spriterRenderer.color = defaultColor;
        break;
      }
    } catch (UnityException ue) {
      Debug.LogFormat ("segment  {0}  activeSegments.Count  {1}  {2}", segment, activeSegments.Count, ue.Message );
    }
    return segment;
  }


  /// <summary>
  /// Does nothing once the pool is empty. Otherwise it enables a random pooled segment (Range's
  /// upper bound is exclusive), plays its own and the shared particle effects when present, and
  /// moves it to activeSegments so the colour sweep includes it.
  /// </summary>
  public void ActivateNetSegment() {
    if (inactiveSegments.Count < 1)
      return;
    int random = Random.Range(0, inactiveSegments.Count);
    var netSegment = inactiveSegments[random];
    netSegment.gameObject.SetActive(true);
    // GetChild(1) needs each segment prefab to have at least two children.
    ParticleSystem ps = netSegment.transform.GetChild (1).GetComponent<ParticleSystem> ();
    if( ps )
      ps.Play ();
    if( netTextPS )
      netTextPS.Play ();
    activeSegments.Add(netSegment);
    inactiveSegments.RemoveAt(random);
    NumberOfInactiveSegments = inactiveSegments.Count;
  }

}
