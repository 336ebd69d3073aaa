/*
 * Moves card objects into and between scroller containers. StackCardAnim lays a set of cards onto
 * one scroller: cards without a master become the scroller's elements, while cards with a master
 * go to their master's slot and are hidden at the end. MoveCardAnim releases queued moves one at a
 * time, spaced by delay. Each released card leaves its source scroller, plays a sequence built
 * from transitions and a pre-animation, then joins its destination scroller at the given index.
 * Whenever a card lands, the remaining elements of the involved scrollers get fresh slides to
 * their slots, and both classes call PostRefresh on the scrollers at the end.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class StackCardAnim : IQualeniaAnim
{
    /// <summary>
    /// Pairs a card with an optional master card whose slot it shares.
    /// </summary>
    class StackMove
    {
        public GameObject target;
        public GameObject master;

        public TransformAnim transformAnim;
    };
    
    public float animTime = 0.25f;
    /// <summary>
    /// This offset is added to every card's slot location, whether or not the card has a master.
    /// </summary>
    public Vector3 childDelta = new Vector3(0, -0.01f, 0);
    List<StackMove> mMoves = new List<StackMove>();

    /// <summary>
    /// Set in Start when every card is already at its slot, so IsEnded can report true without any
    /// ticks.
    /// </summary>
    bool mNoMoveRequired;

    /// <summary>
    /// Optional callback, run at Start, that fills the card list through SetCard.
    /// </summary>
    System.Action<StackCardAnim> mCalc;

    public StackCardAnim( QualeniaBaseScroller scroller , System.Action<StackCardAnim> calc)
    {
        this.scroller = scroller;
        this.mCalc = calc;
    }

    public QualeniaBaseScroller scroller
    {
        get; private set;
    }


    /// <summary>
    /// A null master gives the card its own slot. Each call appends a move, so the same card added
    /// twice gets two moves.
    /// </summary>
    public void SetCard(GameObject target, GameObject master)
    {
        mMoves.Add( new StackMove() { target = target, master = master});
    }

    public void Start()
    {
        // The callback runs before validation, so the cards it adds are checked as well.
        if( mCalc != null )
        {
            mCalc(this);
        }

        // Each card must be unparented or already a child of the scroller; otherwise an exception
        // is thrown before the scroller is changed.
        foreach ( var move in mMoves)
        {
            Transform parent = move.target.transform.parent;
            if( parent!= null && parent != scroller.transform)
            {
                throw new UnityException(move.target.name + " does not belong to " + scroller.name + " instead " + parent.name);
            }
        }

         

        // Only cards without a master decide which elements the scroller ends up with.
        var els = new List<GameObject>(mMoves.Where(m => m.master == null).Select(m => m.target) );

        foreach( var a in els)
        {
            if( !scroller.elements.Contains( a ) )
            {
                scroller.AddElement(a);
            }
        }

        // ToArray takes a snapshot so removing elements does not change the sequence being
        // enumerated.
        var toBeRemoved = scroller.elements.Where(el => !els.Contains( el)).ToArray();
        foreach( var a in toBeRemoved)
        {
            scroller.RemoveElement(a);
        }

        // From here els is the scroller's own list, so the indices below match GetLoc.
        els = scroller.elements;

        foreach( var el in els )
        {
            el.SetActive(true);
        }

        foreach (var move in mMoves)
        {
            // A card with a master takes its master's slot.
            int idx = els.IndexOf(move.master == null ? move.target : move.master );
            var struc = scroller.GetLoc(idx).Translate(childDelta);
            move.transformAnim = new TransformAnim(move.target, struc, animTime);
            move.transformAnim.Start();
        }
        // All is true for an empty move list, so a stack with no cards ends at once.
        mNoMoveRequired = mMoves.All(m => m.transformAnim.IsAtDestination());
    }

    public void Tick()
    {
        foreach ( var move in mMoves )
        {
            move.transformAnim.Tick();
        }
    }

    public void End()
    {
        foreach( var move in mMoves )
        {
            // Cards stacked onto a master are hidden once the move finishes.
            if( move.master != null)
            {
                move.target.SetActive(false);
            }
            move.transformAnim.End();
        }
        scroller.PostRefresh();
    }

    public void CreateDebug(GameObject o)
    {
    }

    public bool IsEnded
    {
        get
        {
            if( mNoMoveRequired)
            {
                return true;   
            }
            return mMoves.All(m => m.transformAnim.IsEnded);
        }
    }


}


/// <summary>
/// Describes one card's move: the destination scroller and index, optional explicit transitions, an
/// optional pre-animation, and a card system whose matching transitions also apply.
/// </summary>
public class MoveCardAnimItem
{
    public GameObject card;
    public QualeniaBaseScroller destScroller;
    public int destIdx;
    public QualeniaCardSystem system;
    public QualeniaScrollerTransition[] transitions;
    public IQualeniaAnim preAnimation;

    public IQualeniaAnim transitionAnim;

    public MoveCardAnimItem()
    {

    }
    public MoveCardAnimItem(GameObject target, QualeniaBaseScroller dest, int destIdx)
    {
        card = target;
        destScroller = dest;
        this.destIdx = destIdx;
    }

    /// <summary>
    /// Reads the source from the card's current parent each time, so the result changes once the
    /// card is reparented. It throws when the card has no parent and returns null when the parent
    /// has no scroller component.
    /// </summary>
    public QualeniaBaseScroller srcScroller
    {
        get
        {
            if (card.transform.parent == null)
            {
                throw new UnityException("No parent for " + this.card.name);
            }
            return this.card.transform.parent.GetComponent<QualeniaBaseScroller>();
        }
    }

}




public class MoveCardAnim : IQualeniaAnim
{
    /// <summary>
    /// Scales the duration of every scroller slide.
    /// </summary>
    public float timeMultiplier = 1.0f;
    /// <summary>
    /// Seconds between releasing one queued move and the next.
    /// </summary>
    public float delay;

    float mNextMoveTime;

    /// <summary>
    /// Moves still waiting to be released, in release order.
    /// </summary>
    public List<MoveCardAnimItem> moves = new List<MoveCardAnimItem>();
    /// <summary>
    /// Released moves whose transition sequence is still playing.
    /// </summary>
    List<MoveCardAnimItem> moving = new List<MoveCardAnimItem>();
    List<QualeniaBaseScroller> allScrollers;
    /// <summary>
    /// Slide duration for each scroller, seeded from scrollTime in Start and overwritten by a
    /// transition's finalScrollTime for its destination.
    /// </summary>
    Dictionary<QualeniaBaseScroller, float> mScrollTimes = new Dictionary<QualeniaBaseScroller, float>();

    public string Description = string.Empty;

    System.Func<MoveCardAnim, IEnumerable<MoveCardAnimItem>> mStartFunc;

    public MoveCardAnim()
    {

    }

    /// <summary>
    /// The function builds the move list at Start, replacing any moves that were added earlier.
    /// </summary>
    public MoveCardAnim(System.Func<MoveCardAnim, IEnumerable<MoveCardAnimItem>> f)
    {
        mStartFunc = f;
    }

    public void AddMove(GameObject c, QualeniaBaseScroller d, int idx, QualeniaCardSystem sys)
    {
        // Only this overload rejects a null card.
        if (c == null)
        {
            throw new System.ArgumentException("moveobject is null");
        }

        var move = new MoveCardAnimItem() { card = c, destScroller = d, destIdx = idx, system = sys, transitions = null };
        moves.Add(move);
    }

    public void AddMove(GameObject c, QualeniaBaseScroller d, int idx, IQualeniaAnim preAnim)
    {
        var move = new MoveCardAnimItem() { card = c, destScroller = d, destIdx = idx, system = null, preAnimation = preAnim };
        moves.Add(move);
    }

    public void AddMove(GameObject c, QualeniaBaseScroller d, int idx, QualeniaScrollerTransition[] trans, QualeniaCardSystem  sys = null)
    {
        var move = new MoveCardAnimItem() { card = c, destScroller = d, destIdx = idx, system = sys, transitions = trans };
        moves.Add(move);
    }


    List<TransformAnim> scrollerMoves = new List<TransformAnim>();

    /// <summary>
    /// Rebuilds a slide to its current slot for every element of every involved scroller. Elements
    /// already in place are finished immediately with a Tick and End. Cards that are queued or
    /// mid-transition are left out so the slides do not move them. The new list replaces the old
    /// one, so unfinished slides restart from current positions.
    /// </summary>
    void UpdateScrollerMoves()
    {
        Dictionary<GameObject, TransformAnim> scrollerMoveMap = new Dictionary<GameObject, TransformAnim>();
        foreach (var scroller in allScrollers)
        {
            for (var x = 0; x < scroller.elements.Count; ++x)
            {
                var el = scroller.elements[x];
                if (el != null)
                {
                    // For example, with a scroll time of 0.3 and timeMultiplier 2, each slide
                    // lasts 0.6 s.
                    var time = mScrollTimes[scroller] * this.timeMultiplier;
                    var loc = scroller.GetLoc(x);
                    var move = new TransformAnim(el, loc, time);
                    move.Start();
                    if (move.IsAtDestination())
                    {
                        move.Tick();
                        move.End();
                    }
                    else
                    {
                        scrollerMoveMap[el] = move;
                    }
                }
            }
        }

        foreach (var move in moving)
        {
            scrollerMoveMap.Remove(move.card);
        }
        foreach (var move in moves)
        {
            scrollerMoveMap.Remove(move.card);
        }

        scrollerMoves = scrollerMoveMap.Values.ToList();
    }

    void AddMoving()
    {
        if (moves.Count == 0)
        {
            return;
        }

        // Moves are released first in, first out.
        var move = moves[0];
        moves.RemoveAt(0);
        var srcScroller = move.srcScroller;
        // The card is removed from its source when released, so later rebuilds no longer give it a
        // slot there.
        srcScroller.RemoveElement(move.card);

        var seq = new SeqAnim(SeqAnim.Mode.Sequential );

         // Explicit transitions are applied unconditionally and in order, before the pre-animation
         // and before the system transitions.
         if( move.transitions != null )
        {
            foreach( var trans in move.transitions)
            {
                trans.Apply(move.card, seq);
                if (trans.finalScrollTime > 0)
                {
                    mScrollTimes[move.destScroller] = trans.finalScrollTime;
                }
            }
        }

        if( move.preAnimation != null)
        {
            seq.Add( move.preAnimation );
        }


        if (move.system != null)
        {
            foreach( var trans in move.system.transitions )
            {
                if( trans.IsApplicable( move.srcScroller, move.destScroller))
                {
                    trans.Apply( move.card, seq );
                    if (trans.finalScrollTime > 0)
                    {
                        mScrollTimes[move.destScroller] = trans.finalScrollTime;
                    }
                    // Scanning stops at the first applicable transition that sets endTransition.
                    if( trans.endTransition)
                    {
                        break;
                    }
                }
            }

        }
        move.transitionAnim = seq;
        move.transitionAnim.Start();

        moving.Add(move);
        // Schedules the next release delay seconds after this one.
        this.mNextMoveTime = Time.time + this.delay;
    }

    public void Start()
    {
        if (mStartFunc != null)
        {
            this.moves = mStartFunc(this).ToList();
        }
        var destScrollers = moves.Select(m => m.destScroller);
        // srcScroller is read here for every move, so each card needs a parent at Start or the
        // getter throws. Distinct ensures each scroller is seeded only once.
        var srcScrollers = moves.Select(m => m.srcScroller);
        allScrollers = destScrollers.Concat(srcScrollers).Distinct().ToList();
        foreach (var s in allScrollers)
        {
            mScrollTimes[s] = s.scrollTime;
        }

        // The first move is released on the first Tick.
        this.mNextMoveTime = Time.time;
    }

    public void Tick()
    {
        bool refresh = false;

        // At most one move is released per Tick, even when several are due, such as with a delay
        // of 0.
        if (moves.Count > 0 && Time.time >= this.mNextMoveTime)
        {
            AddMoving();
        }

        foreach (var move in moving)
        {
            move.transitionAnim.Tick();
            if (move.transitionAnim.IsEnded)
            {
                move.transitionAnim.End();
                // A landed card is inserted at its index in the destination and reparented under
                // it.
                move.destScroller.AddElement(move.card, move.destIdx);
                move.card.transform.parent = move.destScroller.transform;
            }
        }

        // Landed moves are removed after the loop, because removing inside the foreach would break
        // the enumeration.
        var removed = moving.RemoveAll(m => m.transitionAnim.IsEnded);
        if (removed > 0)
        {
            refresh = true;
        }

        // On a frame where a card lands, slides are rebuilt instead of ticked, so they start
        // advancing on the next Tick.
        if (refresh)
        {
            UpdateScrollerMoves();
        }
        else
        {
            foreach (var sc in scrollerMoves)
            {
                sc.Tick();

                if (sc.IsEnded)
                {
                    sc.End();
                }
            }
            scrollerMoves.RemoveAll(a => a.IsEnded);
        }
    }

    public bool IsEnded
    {
        // Ends only when no move is queued, none is in transition, and no slide remains.
        get { return moves.Count == 0 && moving.Count == 0 && scrollerMoves.Count == 0; }
    }

    public void End()
    {
        foreach (var scroller in allScrollers)
        {
            scroller.PostRefresh();
        }

    }

    public void CreateDebug(GameObject o)
    {
        // The count shows the moves that have not yet been released.
        o.name = "MoveCardAnim " + this.Description + " n=" + moves.Count;
    }
}
