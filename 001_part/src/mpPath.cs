/*
 * Loads a grid of walk costs from a binary stream and finds paths over it with A*, returning
 * world-space waypoints. Initialize must run first. It fills the static grid, bounds and cell
 * size, and sizes the shared search array and open heap; every later call reads and overwrites
 * those same static fields. FindPath runs GetPath, an A* search over eight neighbours, then
 * repeats SmoothPath. SmoothPath drops a waypoint whenever IsStraightLineWalkable finds clear
 * cells along a sampled line between its neighbours. StampMap blocks cells around a position and
 * UnStampMap restores them from the packed integer it returned. A cell value of 0 means blocked,
 * and other values are step costs.
 */
using UnityEngine;
using System.Collections;
using Stopwatch = System.Diagnostics.Stopwatch;
using System.IO;
using System;
using System.Collections.Generic;

[System.Serializable]
public class mpPath
{
    /// <summary>
    /// Orders cell indexes by the F score stored in the search array, so the heap pops the lowest F
    /// first. Equal scores compare as 0.
    /// </summary>
    internal
        class mpComparePFNodeMatrix : IComparer<System.Int32>
    {
        /// <summary>
        /// The matrix of PathFinderNode to compare
        /// </summary>
        private PathFinderNodeFast[] mMatrix;

        /// <summary>
        /// Constructor
        /// </summary>
        public mpComparePFNodeMatrix(PathFinderNodeFast[] matrix)
        {
            // Holds the array itself, so F values written after construction are seen by later
            // comparisons.
            mMatrix = matrix;
        }

        /// <summary>
        /// Compare method
        /// </summary>
        public System.Int32 Compare(System.Int32 x, System.Int32 y)
        {
            if (mMatrix[x].F > mMatrix[y].F)
                return 1;
            else if (mMatrix[x].F < mMatrix[y].F)
                return -1;
            return 0;
        }
    }

    /// <summary>
    /// Binary min-heap kept in a List. The children of index p sit at 2p+1 and 2p+2, and its parent
    /// at (p-1)/2.
    /// </summary>
    internal class PriorityQueueB<T>
    {
        protected IComparer<T> mComparer;

        #region Constructors
        /// <summary>
        /// Constructs a new PriorityQueue.
        /// </summary>
        public PriorityQueueB()
        {
            InnerList = new List<T>();
            mComparer = Comparer<T>.Default;
        }
        /// <summary>
        /// The field initializer runs for every constructor, so the constructors that take a
        /// comparer also get a list.
        /// </summary>
        protected List<T> InnerList = new List<T>();

        /// <summary>
        /// Constructs a new PriorityQueue, using a specialized IComparer.
        /// </summary>
        /// <param name="comparer">
        /// The IComparer to use to sort the PriorityQueue.
        /// </param>
        public PriorityQueueB(IComparer<T> comparer)
        {
            mComparer = comparer;
        }

        /// <summary>
        /// Constructs a new PriorityQueue, using a specific initial capacity.
        /// </summary>
        /// <param name="comparer">
        /// The IComparer to use to sort the PriorityQueue.
        /// </param>
        /// <param name="capacity">
        /// The initial capacity of the PriorityQueue.
        /// </param>
        public PriorityQueueB(IComparer<T> comparer, Int32 capacity)
        {
            mComparer = comparer;
            InnerList.Capacity = capacity;
        }
        #endregion

        #region Methods
        /// <summary>
        /// Exchange two node
        /// </summary>
        protected void SwitchElements(Int32 i, Int32 j)
        {
            T o = InnerList[i];
            InnerList[i] = InnerList[j];
            InnerList[j] = o;
        }

        /// <summary>
        /// Comapre two node
        /// </summary>
        protected virtual Int32 OnCompare(Int32 i, Int32 j)
        {
            // Compares the items at two heap positions, not the positions themselves.
            return mComparer.Compare(InnerList[i], InnerList[j]);
        }

        /// <summary>
        /// Add new item in the array
        /// </summary>
        public Int32 Push(T item)
        {
            // Sift-up: the new item starts at the end and swaps with its parent while it compares
            // lower. Returns its final index. For example, a push into three items starts at 3,
            // then checks parent 1, then 0.
            Int32 p = InnerList.Count, p2;

            // Adding the last item in the array
            InnerList.Add(item);
            do
            {
                if (p == 0)
                    break;

                p2 = (p - 1) / 2;

                // if child less than parent, then swap
                if (OnCompare(p, p2) < 0)
                {
                    SwitchElements(p, p2);
                    p = p2;
                }
                // else job finished
                else
                    break;
            } while (true);

            return p;
        }

        /// <summary>
        /// Get the first node of the list
        /// </summary>
        public T Pop()
        {
            // Needs Count > 0. The last item moves to the root and sinks, swapping with its lower
            // child until neither child is lower.
            T result = InnerList[0];
            Int32 p = 0, p1, p2, pn;
            InnerList[0] = InnerList[InnerList.Count - 1];
            InnerList.RemoveAt(InnerList.Count - 1);
            do
            {
                pn = p;
                p1 = p * 2 + 1;
                p2 = p * 2 + 2;
                if (InnerList.Count > p1 && OnCompare(p, p1) > 0)
                    p = p1;
                if (InnerList.Count > p2 && OnCompare(p, p2) > 0)
                    p = p2;

                if (p == pn)
                    break;
                SwitchElements(p, pn);
            } while (true);

            return result;
        }

        /// <summary>
        /// Get the first node
        /// </summary>
        public T Peek()
        {
            // Returns default(T) when empty, which is 0 for int indexes.
            if (InnerList.Count > 0)
                return InnerList[0];
            return default(T);
        }

        /// <summary>
        /// Clear the list
        /// </summary>
        public void Clear()
        {
            InnerList.Clear();
        }

        /// <summary>
        /// Get the count of node in the list
        /// </summary>
        public Int32 Count
        {
            get { return InnerList.Count; }
        }

        /// <summary>
        /// Remove the last matching node from the list
        /// </summary>
        public void RemoveLocation(T item)
        {
            // Scans every entry and removes the last one the comparer reports equal. With the
            // F-score comparer, any index with the same F matches.
            Int32 position = -1;
            for (Int32 i = 0; i < InnerList.Count; i++)
            {
                if (mComparer.Compare(InnerList[i], item) == 0)
                {
                    position = i;
                }
            }

            if (position != -1)
                InnerList.RemoveAt(position);
        }
        #endregion
    }

    #region GameGrid

    /// <summary>
    /// The Map
    /// </summary>
    public static byte[,] mGrid = null;
    /// <summary>
    /// Grid size in cells. mGrid is indexed [x, z], while mCalcGrid uses z * mGridX + x.
    /// </summary>
    public static UInt16 mGridX = 0;
    public static UInt16 mGridZ = 0;
    /// <summary>
    /// World bounds after the load offsets. Only the minimums feed the conversions here.
    /// </summary>
    public static float mMinX;
    public static float mMinZ;
    public static float mMaxX;
    public static float mMaxZ;
    private static float mInvGridSize;
    private static float mHalfGridSize;
    /// <summary>
    /// Step length used by the line walkers, set to one cell size.
    /// </summary>
    private static float mCrawlDistance;
    /// <summary>
    /// Scratch vectors shared by the distance and line-walk methods; each call overwrites them.
    /// </summary>
    private static Vector2 mNode1;
    private static Vector2 mNode2;
    /// <summary>
    /// The Map
    /// </summary>
    private static List<PathFinderNode> _pathList = null;

    #endregion

    #region PathFinder variabls

    static PathFinderNodeFast[] mCalcGrid = null;
    /// <summary>
    /// Result list that GetPath returns as the same instance each time. A caller's list is
    /// therefore cleared by the next search.
    /// </summary>
    private static List<PathFinderNode> mClose = new List<PathFinderNode>(); //List of closed nodes
    /// <summary>
    /// Open set of cell indexes. Initialize rebuilds it with a comparer bound to mCalcGrid.
    /// </summary>
    static PriorityQueueB<System.Int32> mOpen = null;

    /// <summary>
    /// Is the path finding stop
    /// </summary>
    private static Boolean mStop = false;

    /// <summary>
    /// Used to adjust the H estimate
    /// </summary>
    private static System.Int32 mHEstimate = 2;

    /// <summary>
    /// Use a tie breaker
    /// </summary>
    private static Boolean mTieBreaker = true;

    /// <summary>
    /// The limit of loop to find a path
    /// </summary>
    private static System.Int32 mSearchLimit = 10000;

    /// <summary>
    /// Generation markers for Status in mCalcGrid. Each search adds 2 to both, so statuses from
    /// earlier searches rarely need clearing. Open stays odd and close stays even, so the two never
    /// collide. Before the markers would wrap, all statuses are cleared and the markers restart.
    /// </summary>
    private static byte mOpenNodeValue = 1;
    private static byte mCloseNodeValue = 2;

    private static float mGridSize = 0.0f;

    static int mH = 0;
    static int mLocation = 0;
    static int mNewLocation = 0;
    private static UInt16 mLocationX = 0;
    private static UInt16 mLocationZ = 0;
    private static UInt16 mNewLocationX = 0;
    private static UInt16 mNewLocationZ = 0;
    private static UInt16 mEndLocationX = 0;
    private static UInt16 mEndLocationZ = 0;
    private static System.Int32 mCloseNodeCounter = 0;
    private static bool mFound = false;
    /// <summary>
    /// Neighbour offsets as (dx, dz): the four straight steps first, then the four diagonals.
    /// </summary>
    static sbyte[,] mDirection =
    {
        {0,-1}, 
        {1,0}, 
        {0,1}, 
        {-1,0}, 
        {1,-1}, 
        {1,1}, 
        {-1,1}, 
        {-1,-1}  
    };
    static int mEndLocation = 0;
    static int mNewG = 0;

    #endregion

    /// <summary>
    /// Cell coordinates written by every GetWorldToGridPosition call. GetPath reads them right
    /// after converting the start, to set the start cell's parent.
    /// </summary>
    static int mMx = 0;
    static int mMz = 0;

    /// <summary>
    /// World Position to Grid Position
    /// </summary>
    private static int GetWorldToGridPosition(Vector3 pos)
    {
        // Truncates toward zero. With mMinX 0 and a cell size of 2, x = 5 gives column 2.
        mMx = (int)((pos.x - mMinX) / mGridSize);
        mMz = (int)((pos.z - mMinZ) / mGridSize);

        return mMz * mGridX + mMx;
    }

    /// <summary>
    /// Sets each open cell in the 3x3 block around the position to 0 and packs what changed. Bit
    /// j*3+i marks that offset cell, bits from 9 hold the column, and bits from 20 hold the row.
    /// </summary>
    public static int StampMap(Vector3 _position)
    {
        int[] offsets = { -1, 0, 1 };
        int stamp = 0;
        int gridX = (int)((_position.x - mMinX) / mGridSize);
        int gridZ = (int)((_position.z - mMinZ) / mGridSize);
        for (int j = 0; j < 3; j++)
        {
            for (int i = 0; i < 3; i++)
            {
                int cellX = gridX + offsets[i];
                int cellZ = gridZ + offsets[j];

                if (mGrid[cellX, cellZ] != 0)
                {
                    mGrid[cellX, cellZ] = 0;
                    stamp |= 1 << (j * 3 + i);
                }

            }
        }

        // For example, column 5 and row 7 with all nine cells open gives 511 | 5<<9 | 7<<20.
        stamp |= gridZ << (3*6+2);
        stamp |= gridX << 3*3;

        return stamp;
    }

    public static bool GetMapStamp(Vector3 _position)
    {
        // Converts through GetWorldToGridPosition, so mMx and mMz change. Returns whether the cell
        // is open.
        int cellIndex = GetWorldToGridPosition ( _position ) ;

                                
                // GetPath's end cell is left alone; mMx and mMz are overwritten.
                UInt16 cellX = ( UInt16 )( cellIndex % mGridX) ;
                UInt16 cellZ = (UInt16 )( cellIndex / mGridX) ;

        if (  cellX < 0 || cellX >= mGridX ||
            cellZ < 0 || cellZ >= mGridZ ) return false;
        if (mGrid[cellX, cellZ] == 0) return false;

        return true;

    }
    /// <summary>
    /// UnStamp the map based on the stamp flags;
    /// </summary>
    /// <param name="flags"></param>
    public static void UnStampMap(int flags)
    {
        int[] offsets = { -1, 0, 1 };
        // Unpacks 11 bits each of column (bits 9 to 19) and row (bits 20 to 30), matching
        // StampMap's layout.
        int x = (flags & (2047 << 9)) >> 9;
        int y = (flags & (2047 << 20)) >> (3*6+2);

        for (int j = 0; j < 3; j++)
        {
            for (int i = 0; i < 3; i++)
            {
                if ((flags & (1 << (j * 3 + i))) != 0)
                {
                    // Only the cells StampMap changed are restored, and they are set to 255 rather
                    // than to their earlier cost.
                    mGrid[x + offsets[i], y + offsets[j]] = 255;
                }
            }
        }
    }

    /// <summary>
    /// If the asset file is loaded properly
    /// </summary>
    public static bool pIsMapValid
    {
        // A cell size of 0, which Uninitialize sets, marks the map as not loaded.
        get { return mGridSize == 0.0f ? false : true; }
    }

    /// <summary>
    /// Draw the map
    /// </summary>
    public static void Draw()
    {

        Vector3 v;

        for (int z = 0; z < mGridZ; z++)
        {
            for (int x = 0; x < mGridX; x++)
            {
                v = new Vector3();

                // Boxes centre on each cell's lower corner, not on the cell centre used for path
                // points. Blocked cells are drawn black.
                v.x = x * mGridSize + mMinX;
                v.z = z * mGridSize + mMinZ;

                if (mGrid[x, z] == 0)
                {
                    Gizmos.color = Color.black;
                }
                else
                {
                    Gizmos.color = Color.white;
                }
                Gizmos.DrawWireCube(v, new Vector3(mGridSize, 0.0f, mGridSize));
            }
        }
    }

    /// <summary>
    /// Uninitialize the grids.
    /// </summary>
    public static void Uninitialize()
    {
        // Only the cell size is reset. The grid arrays stay allocated, but pIsMapValid reports
        // false.
        mGridSize = 0.0f; 
    }

    /// <summary>
    /// Initialize the grids from file.
    /// </summary>
    public static bool Initialize(string filename, float xoffset, float zoffset)
    {
        if ( !File.Exists(filename) )
        {
            Debug.Log("No File" + filename);
            return false;
        }
        Debug.Log("File found");
        return Initialize ( File.Open(filename, FileMode.Open), xoffset, zoffset);
    }
    /// <summary>
    /// Initialize the grids from file.
    /// </summary>
    public static bool Initialize(Stream stream, float xoffset, float zoffset)
    {
        BinaryReader r = new BinaryReader(stream);


        // Stream layout: five floats (min x, min z, max x, max z, cell size), then two UInt16
        // counts (columns, rows), then one row of mGridX bytes per z. The offsets shift only the
        // bounds.
        mMinX = r.ReadSingle() + xoffset;
        mMinZ = r.ReadSingle() + zoffset;

        mMaxX = r.ReadSingle() + xoffset;
        mMaxZ = r.ReadSingle() + zoffset;


        mGridSize = r.ReadSingle();
        mGridX = r.ReadUInt16();
        mGridZ = r.ReadUInt16();

        mGrid = new byte[mGridX, mGridZ];

        byte[] line = new byte[mGridX];

        // The inverse and half cell sizes are cached for the line walkers and for converting to
        // cell centres.
        mInvGridSize = 1.0f / mGridSize;
        mHalfGridSize = mGridSize / 2.0f;
        mCrawlDistance = mGridSize;

        for (int y = 0; y < mGridZ; y++)
        {
            line = r.ReadBytes(mGridX);

            for (int x = 0; x < mGridX; x++)
            {
                mGrid[x, y] = line[x];
            }
        }

        // The search array is kept when the cell count matches. The open heap is always rebuilt so
        // its comparer points at the current array.
        if (mCalcGrid == null || mCalcGrid.Length != mGridX * mGridZ)
            mCalcGrid = new PathFinderNodeFast[mGridX * mGridZ];
        mOpen = new PriorityQueueB<int>(new mpComparePFNodeMatrix(mCalcGrid));

        return true;
    }
	
	/// <summary>
	/// Detect if the path between the 2 nodes is available.
	/// </summary>
	public static List<Vector3> FindPath ( Vector3 start, Vector3 end )
    {
		List<Vector3> lTempList = new List<Vector3>();
		
        // Reset
        if ( _pathList != null ) _pathList.Clear();

        // Find Path
        _pathList = GetPath(ref start, ref end);

        if (_pathList == null)
        {
            Debug.Log("Path not Found" ) ;
            return null; 
        }



        // Starts above any real count so the loop runs at least once. Smoothing repeats until a
        // pass removes nothing or only two nodes remain.
        Int32 lastCount = 100000;
        while (_pathList.Count > 2 && lastCount != _pathList.Count)
        {
            lastCount = _pathList.Count;
            _pathList = SmoothPath(_pathList);
        }

        // The first and last points are the exact start and end, and the cells between become cell
        // centres. Every point keeps start's y.
        Vector3 point = start;
        lTempList.Add(point);
        for ( int i = 1; i < _pathList.Count - 1 ; i++ )
        {
            PathFinderNode pf = _pathList[i];

            point.x = pf.X * mGridSize + mHalfGridSize + mMinX ;
            point.z = _pathList[i].Z * mGridSize + mHalfGridSize + mMinZ ;


            lTempList.Add(point);
        }
        point.x = end.x;
        point.z = end.z;

        lTempList.Add(point);

        return lTempList;
    }

    #region PathFinder

    /// <summary>
    /// Get the path
    /// </summary>
    private static List<PathFinderNode> GetPath(ref Vector3 start, ref Vector3 end)
    {
        mFound = false;
        mStop = false;
        mCloseNodeCounter = 0;
        // Worked case: with the close marker at 252, this call moves it to 254. The next call sees
        // 254, clears every status and restarts, giving markers 3 and 4.
        if (mCloseNodeValue >= 254)
        {
            if (mCalcGrid != null)
                for (int i = 0; i < mCalcGrid.Length; i++) mCalcGrid[i].Status = 0;
            mOpenNodeValue = 1;
            mCloseNodeValue = 2;
        }
        mOpenNodeValue += 2;
        mCloseNodeValue += 2;
        if ( mOpen != null ) mOpen.Clear ( ) ;
        mClose.Clear();
        // The end is converted first and the start last, so mMx and mMz hold the start cell for
        // the start-cell setup below.
        mEndLocation = GetWorldToGridPosition(end);
        mLocation = GetWorldToGridPosition ( start ) ;

        // Recovers column and row from the flat cell index.
        mEndLocationX = ( UInt16 )( mEndLocation % mGridX) ;
        mEndLocationZ = (UInt16 )( mEndLocation / mGridX) ;


        if ( mEndLocationX < 0 || mEndLocationX >= mGridX ||
            mEndLocationZ < 0 || mEndLocationZ >= mGridZ ) return null;

        // A blocked end is replaced by walking from the end toward the first enabled camera's cell
        // and taking the first open cell; end is moved to that cell's centre. Only one camera is
        // tried, since both branches leave the loop.
        if (mGrid[mEndLocationX, mEndLocationZ] == 0)
        {
            foreach (Camera camera in Camera.allCameras)
            {
                if (camera.enabled)
                {
                    UInt16 cameraX;
                    UInt16 cameraZ;

                    Vector3 cameraPos = camera.transform.position;

                    cameraX = ( UInt16 )( ( cameraPos.x - mMinX  ) / mGridSize );
                    cameraZ = (UInt16)((camera.transform.position.z - mMinZ ) / mGridSize);

                    if (GetFirstOpenGrid(cameraX, cameraZ, ref mEndLocationX, ref mEndLocationZ))
                    {
                        mEndLocation = mEndLocationZ * mGridX + mEndLocationX;

                        end.x = mEndLocationX * mGridSize + mMinX + mHalfGridSize ;
                        end.z = mEndLocationZ * mGridSize + mMinZ + mHalfGridSize ;

                        break;
                    }else
                    {
                        return null;
                    }
                }
            }
        }

        // The start gets G 0, F equal to mHEstimate, and itself as parent. That self-parent is
        // what stops the parent walk after the search.
        mCalcGrid[mLocation].G = 0;
        mCalcGrid[mLocation].F = mHEstimate;
        mCalcGrid[mLocation].PX = ( UInt16 )mMx;
        mCalcGrid[mLocation].PZ = ( UInt16 )mMz;
        mCalcGrid[mLocation].Status = mOpenNodeValue;

        mOpen.Push ( mLocation);

        while ( mOpen.Count > 0 && !mStop )
        {
            mLocation = mOpen.Pop();


            //Is it in closed list? means this node was already processed
            if (mCalcGrid[mLocation].Status == mCloseNodeValue)
                continue;

            mLocationX = ( UInt16 )( mLocation % mGridX);
            mLocationZ = (UInt16 )( mLocation / mGridX);

            if (mLocation == mEndLocation)
            {
                mCalcGrid[mLocation].Status = mCloseNodeValue;
                mFound = true;
                break;
            }

            if (mCloseNodeCounter > mSearchLimit)
            {
                return null;
            }

            for ( Int16 i = 0; i < 8; i++ )
            {
                mNewLocationX = ( UInt16 )( mLocationX + mDirection[i, 0]);
                mNewLocationZ = (UInt16 )( mLocationZ + mDirection[i, 1]);
                mNewLocation = mNewLocationZ * mGridX + mNewLocationX;

                // A -1 offset from column or row 0 wraps to 65535 as UInt16, so this one test
                // catches both edges of the grid.
                if (mNewLocationX >= mGridX || mNewLocationZ >= mGridZ)
                    continue;

                // Impassable terrain?
                if (mGrid[mNewLocationX, mNewLocationZ] == 0)
                    continue;


                // Step cost is the target cell's value times 2.41, truncated: 255 gives 614 and 1
                // gives 2. Diagonal and straight steps cost the same.
                mNewG = mCalcGrid[mLocation].G + (System.Int32)(mGrid[mNewLocationX, mNewLocationZ] * 2.41); // G + genCost

                // A neighbour already open or closed in this search is skipped unless the new G is
                // strictly lower. A closed cell reached more cheaply is reopened.
                if ((mCalcGrid[mNewLocation].Status == mOpenNodeValue ||
                    mCalcGrid[mNewLocation].Status == mCloseNodeValue) &&
                    mCalcGrid[mNewLocation].G <= mNewG) continue;

                // save the node's data
                mCalcGrid[mNewLocation].PX = mLocationX;
                mCalcGrid[mNewLocation].PZ = mLocationZ;
                mCalcGrid[mNewLocation].G = mNewG;

                // Vector3's two-argument constructor puts |dx| in x and |dz| in y.
                Vector3 distance = new Vector3(Mathf.Abs(mEndLocationX - mNewLocationX),
                                    Mathf.Abs(mEndLocationZ - mNewLocationZ));

                //Nodes filtering
                Int32 diagonal = (Int32)(Mathf.Abs(distance.x - distance.y));
                // diagonal is |dx - dz| and straight is min(dx, dz). For example, dx 3 and dz 1
                // give 2 and 1, so mH = 2 * (3 + 4) = 14.
                Int32 straight = (Int32)(Mathf.Abs(((distance.x + distance.y) - diagonal) * 0.5f));
                mH = (System.Int32)(mHEstimate * ((straight + diagonal) + distance.x + distance.y));

                //Tie breaker
                if (mTieBreaker)
                {
                    Int32 dx1 = mLocationX - mEndLocationX;
                    Int32 dz1 = mLocationZ - mEndLocationZ;
                    Int32 dx2 = (Int32)(start.x - mEndLocationX);
                    Int32 dz2 = (Int32)(start.y - mEndLocationZ);

                    Int32 tieBreak;

                    try
                    {
                        tieBreak = Mathf.Abs(dx1 * dz2 - dx2 * dz1);
                    }
                    catch (Exception)
                    {
                        tieBreak = 0;
                    }

                    // A thousandth of the cross-product magnitude is added and truncated back to
                    // int. Only products of 1000 or more change mH.
                    mH = (Int32)(mH + tieBreak * 0.001);
                }

                // F = G + H. The cell is pushed and marked open even if an older copy is still in
                // the heap.
                mCalcGrid[mNewLocation].F = mNewG + mH;

                mOpen.Push( mNewLocation);
                mCalcGrid[mNewLocation].Status = mOpenNodeValue;
            }

            // This count is what the mSearchLimit check reads.
            mCloseNodeCounter++;
            mCalcGrid[mLocation].Status = mCloseNodeValue;

        }
        if ( mFound )
        {
            mClose.Clear();

            // Walks parent links back from the end cell, collecting nodes into mClose, until
            // reaching the start, whose parent is itself. The list is then reversed to run from
            // start to end.
            UInt16 tempX = mEndLocationX;
            UInt16 tempZ = mEndLocationZ;
            PathFinderNodeFast tempStart = mCalcGrid[tempZ * mGridX + tempX];

            PathFinderNode pathFinderNode;
            
            pathFinderNode.F = tempStart.F;
            pathFinderNode.G = tempStart.G;
            pathFinderNode.H = 0;
            pathFinderNode.PX = tempStart.PX;
            pathFinderNode.PZ = tempStart.PZ;
            pathFinderNode.X = mEndLocationX;
            pathFinderNode.Z = mEndLocationZ;

            while (pathFinderNode.X != pathFinderNode.PX || pathFinderNode.Z != pathFinderNode.PZ)
            {
                mClose.Add(pathFinderNode);

                tempX = pathFinderNode.PX;
                tempZ = pathFinderNode.PZ;

                tempStart = mCalcGrid[tempZ * mGridX + tempX];

                pathFinderNode.F = tempStart.F;
                pathFinderNode.G = tempStart.G;
                pathFinderNode.H = 0;
                pathFinderNode.PX = tempStart.PX;
                pathFinderNode.PZ = tempStart.PZ;
                pathFinderNode.X = tempX;
                pathFinderNode.Z = tempZ;
            }
            mClose.Add(pathFinderNode);
            mClose.Reverse();

            return mClose;
        }
        return null;
    }

    /// <summary>
    /// Get distance from 1 node to another node (Use PathFinderNode)
    /// </summary>
    private static float GetDistanceBetweenNodes(PathFinderNode n1, PathFinderNode n2)
    {
        // Distance between cell centres in the x-z plane, stored as a Vector2.
        mNode1.x = n1.X * mGridSize + mHalfGridSize + mMinX;
        mNode1.y = n1.Z * mGridSize + mHalfGridSize + mMinZ;

        mNode2.x = n2.X * mGridSize + mHalfGridSize + mMinX;
        mNode2.y = n2.Z * mGridSize + mHalfGridSize + mMinZ;

        return Vector2.Distance(mNode1, mNode2);
    }

    /// <summary>
    /// Modify the node list to smooth the final path
    /// </summary>
    private static List<PathFinderNode> SmoothPath(List<PathFinderNode> pathNodes)
    {
        {
            // For each kept node i, node j = i + 2 is tested repeatedly. While the line from i to
            // j is clear, the node between them is removed, and the same index j then names the
            // next node. For example, A B C D with clear lines: A to C removes B, then A to D
            // removes C, leaving A D.
            bool removed;
            for (int i = 0; i < pathNodes.Count - 1; i++)
            {
                int j = i + 2;
                removed = true;
                while (removed && j < pathNodes.Count)
                {
                    removed = IsStraightLineWalkable(pathNodes[i], pathNodes[j]);

                    if (removed)
                    {
                        pathNodes.RemoveAt(j - 1);
                    }
                }
            }
        }

        return pathNodes;
    }

    /// <summary>
    /// Walk from the end grid towards the start grid looking for an open grid
    /// </summary>
    private static bool GetFirstOpenGrid ( UInt16 sMx, UInt16 sMz, ref UInt16 eMx, ref UInt16 eMz )
    {
        bool invert = false;

        mNode1.x = eMx * mGridSize + mMinX + mHalfGridSize;
        mNode1.y = eMz * mGridSize + mMinZ + mHalfGridSize;

        mNode2.x = sMx * mGridSize + mMinX + mHalfGridSize;
        mNode2.y = sMz * mGridSize + mMinZ + mHalfGridSize;

        // Number of samples to take: the distance in cells, rounded.
        int dist = (int)Mathf.Round(Vector2.Distance(mNode1, mNode2) / mGridSize);
        
        float x, y, c, m, d = 0.0f;

        if (( eMx - sMx ) == 0)
        {
            invert = true;
            m = 10000000000.0f;
        }
        else
        {
            // The walk steps along x for slopes within [-1, 1] and along z otherwise. The negated
            // test also sends a NaN slope to the z walk.
            m = (mNode1.y - mNode2.y) / (mNode1.x - mNode2.x);
            if (!(m >= -1.0f) || m > 1.0f)
            {
                invert = true;
            }
        }

        if (!invert)
        {
            d = mNode1.x - mNode2.x;
        }
        else
        {
            d = mNode1.y - mNode2.y;
        }

        x = mNode1.x;
        y = mNode1.y;

        c = y - m * x;

        // The step sign points from node 1 toward node 2.
        if (d < 0)
        {
            d = mCrawlDistance;
        }
        else
        {
            d = -mCrawlDistance;
        }


        for (int i = 0; i < dist; i++)
        {

            if (!invert)
            {
                // if the line has a gentle slope.
                // Walk in a horisontal way.
                x += d;
                y = m * x + c;
            }
            else
            {
                // if the line has a steep slope.
                // Walk in a vertical way.
                y += d;
                x = ((y - c) / m);
            }

            // Each sample is truncated to a cell. Reaching the camera cell stops the walk, and the
            // first open cell found is left in eMx and eMz.
            eMx = ( UInt16 )( ( x - mMinX ) * mInvGridSize );
            eMz = ( UInt16 )( ( y - mMinZ ) * mInvGridSize );

            if ( eMx == sMx && eMz == sMz ) break;

            if ( mGrid [ eMx, eMz ] != 0 ) 
            {
                return true ;
            }
        }
        return true;
    }


    /// <summary>
    /// Walk between the 2 nodes; when no grid cell on the way is blocked, the nodes in between can be removed
    /// </summary>
    private static bool IsStraightLineWalkable(PathFinderNode n1, PathFinderNode n2)
    {
        bool invert = false;

        mNode1.x = n1.X * mGridSize + mMinX + mHalfGridSize;
        mNode1.y = n1.Z * mGridSize + mMinZ + mHalfGridSize;

        mNode2.x = n2.X * mGridSize + mMinX + mHalfGridSize;
        mNode2.y = n2.Z * mGridSize + mMinZ + mHalfGridSize;

        // For example, cells 3 across and 4 up give 5 samples, each one cell size apart along the
        // major axis.
        int dist = (int)Mathf.Round(Vector2.Distance(mNode1, mNode2) / mGridSize);
        int nx ;
        int nz ;
        float x, y, c, m, d = 0.0f;

        if (( n1.X - n2.X ) == 0)
        {
            invert = true;
            // For a vertical line, m is huge, so x = (y - c) / m stays almost exactly at the
            // starting column.
            m = 10000000000.0f;
        }
        else
        {
            m = (mNode1.y - mNode2.y) / (mNode1.x - mNode2.x);
            if (!(m >= -1.0f) || m > 1.0f)
            {
                invert = true;
            }
        }

        if (!invert)
        {
            d = mNode1.x - mNode2.x;
        }
        else
        {
            d = mNode1.y - mNode2.y;
        }

        x = mNode1.x;
        y = mNode1.y;

        // Line through node 1 written as y = m * x + c, in world units.
        c = y - m * x;

        if (d < 0)
        {
            d = mCrawlDistance;
        }
        else
        {
            d = -mCrawlDistance;
        }


        for (int i = 0; i < dist; i++)
        {
            if (!invert)
            {
                // if the line has a gentle slope.
                // Walk in a horisontal way.
                x += d;
                y = m * x + c;
            }
            else
            {
                // if the line has a steep slope.
                // Walk in a vertical way.
                y += d;
                x = ((y - c) / m);
            }

            nx = (int)((x - mMinX) * mInvGridSize);
            nz = (int)((y - mMinZ) * mInvGridSize);

            // Reaching n2's cell ends the check as walkable. Any blocked sample before that makes
            // the line unusable.
            if (nx == n2.X && nz == n2.Z) break;
            if (mGrid[nx, nz] == 0) return false;
        }
        return true;
    }
	
	#endregion
}
