/*
 * Holds one timestamped row, keyed by an int serial field, with two hundred nullable integer slots
 * named RGP2_IDREG_501 through RGP2_IDREG_700. The class has no behaviour of its own. Each slot is
 * an independent auto-property, so nothing ties one slot's value to another's. A slot that was
 * never set stays null rather than 0, which lets consumers tell an absent value apart from a
 * stored zero.
 */
using System;

namespace Zennelix.Models
{
    /// <summary>
    /// No constructor is declared, so the implicit parameterless one applies. It leaves RGP2_Id at
    /// 0, RGP2_DateTime at DateTime.MinValue and every slot at null until a caller or a
    /// deserializer assigns them.
    /// </summary>
    public class RGP_RegistrazioneParametri2
    {
        /// <summary>
        /// This is a plain int with no key attribute, unlike the SQLite models in this folder.
        /// Nothing in this class generates it, so whatever fills the object must supply it.
        /// </summary>
        public int RGP2_Id { get; set; }

        /// <summary>
        /// The property is non-nullable, so a missing timestamp cannot be represented. An unset one
        /// reads as DateTime.MinValue, and comparisons against real dates will place it before all
        /// of them.
        /// </summary>
        public DateTime RGP2_DateTime { get; set; }

        /// <summary>
        /// It is a non-nullable int of the same type as RGS_MCC_Numero_Serie_MS and
        /// RRT_MCC_Numero_Serie_MS, so rows of these models can be compared on it without
        /// conversion.
        /// </summary>
        public int RGP2_MCC_Numero_Serie_MS { get; set; }

        /// <summary>
        /// This is the first of the contiguous slots. The numeric suffix minus 501 gives a
        /// zero-based position: 501 is position 0 and 700 is position 199, two hundred slots with
        /// no gaps in the numbering.
        /// </summary>
        public int? RGP2_IDREG_501 { get; set; }

        public int? RGP2_IDREG_502 { get; set; }

        public int? RGP2_IDREG_503 { get; set; }

        public int? RGP2_IDREG_504 { get; set; }

        public int? RGP2_IDREG_505 { get; set; }

        public int? RGP2_IDREG_506 { get; set; }

        public int? RGP2_IDREG_507 { get; set; }

        public int? RGP2_IDREG_508 { get; set; }

        public int? RGP2_IDREG_509 { get; set; }

        public int? RGP2_IDREG_510 { get; set; }

        public int? RGP2_IDREG_511 { get; set; }

        public int? RGP2_IDREG_512 { get; set; }

        public int? RGP2_IDREG_513 { get; set; }

        public int? RGP2_IDREG_514 { get; set; }

        public int? RGP2_IDREG_515 { get; set; }

        public int? RGP2_IDREG_516 { get; set; }

        public int? RGP2_IDREG_517 { get; set; }

        public int? RGP2_IDREG_518 { get; set; }

        public int? RGP2_IDREG_519 { get; set; }

        /// <summary>
        /// Position 19 (520 minus 501). Because every slot is int?, reading .Value on a null slot
        /// throws InvalidOperationException. Use HasValue or GetValueOrDefault() when a slot may be
        /// unset; GetValueOrDefault() turns null into 0 and loses the absent/zero distinction.
        /// </summary>
        public int? RGP2_IDREG_520 { get; set; }

        public int? RGP2_IDREG_521 { get; set; }

        public int? RGP2_IDREG_522 { get; set; }

        public int? RGP2_IDREG_523 { get; set; }

        public int? RGP2_IDREG_524 { get; set; }

        public int? RGP2_IDREG_525 { get; set; }

        public int? RGP2_IDREG_526 { get; set; }

        public int? RGP2_IDREG_527 { get; set; }

        public int? RGP2_IDREG_528 { get; set; }

        public int? RGP2_IDREG_529 { get; set; }

        public int? RGP2_IDREG_530 { get; set; }

        public int? RGP2_IDREG_531 { get; set; }

        public int? RGP2_IDREG_532 { get; set; }

        public int? RGP2_IDREG_533 { get; set; }

        public int? RGP2_IDREG_534 { get; set; }

        public int? RGP2_IDREG_535 { get; set; }

        public int? RGP2_IDREG_536 { get; set; }

        public int? RGP2_IDREG_537 { get; set; }

        public int? RGP2_IDREG_538 { get; set; }

        public int? RGP2_IDREG_539 { get; set; }

        public int? RGP2_IDREG_540 { get; set; }

        public int? RGP2_IDREG_541 { get; set; }

        public int? RGP2_IDREG_542 { get; set; }

        public int? RGP2_IDREG_543 { get; set; }

        public int? RGP2_IDREG_544 { get; set; }

        public int? RGP2_IDREG_545 { get; set; }

        public int? RGP2_IDREG_546 { get; set; }

        public int? RGP2_IDREG_547 { get; set; }

        public int? RGP2_IDREG_548 { get; set; }

        public int? RGP2_IDREG_549 { get; set; }

        /// <summary>
        /// Position 49 (550 minus 501). A slot can be reached by building its name: "RGP2_IDREG_" +
        /// (501 + 49) gives RGP2_IDREG_550. That name can be passed to reflection. Such code breaks
        /// silently, returning no property, if a slot is renamed or the range changes.
        /// </summary>
        public int? RGP2_IDREG_550 { get; set; }

        public int? RGP2_IDREG_551 { get; set; }

        public int? RGP2_IDREG_552 { get; set; }

        public int? RGP2_IDREG_553 { get; set; }

        public int? RGP2_IDREG_554 { get; set; }

        public int? RGP2_IDREG_555 { get; set; }

        public int? RGP2_IDREG_556 { get; set; }

        public int? RGP2_IDREG_557 { get; set; }

        public int? RGP2_IDREG_558 { get; set; }

        public int? RGP2_IDREG_559 { get; set; }

        public int? RGP2_IDREG_560 { get; set; }

        public int? RGP2_IDREG_561 { get; set; }

        public int? RGP2_IDREG_562 { get; set; }

        public int? RGP2_IDREG_563 { get; set; }

        public int? RGP2_IDREG_564 { get; set; }

        public int? RGP2_IDREG_565 { get; set; }

        public int? RGP2_IDREG_566 { get; set; }

        public int? RGP2_IDREG_567 { get; set; }

        public int? RGP2_IDREG_568 { get; set; }

        public int? RGP2_IDREG_569 { get; set; }

        public int? RGP2_IDREG_570 { get; set; }

        public int? RGP2_IDREG_571 { get; set; }

        public int? RGP2_IDREG_572 { get; set; }

        public int? RGP2_IDREG_573 { get; set; }

        public int? RGP2_IDREG_574 { get; set; }

        public int? RGP2_IDREG_575 { get; set; }

        public int? RGP2_IDREG_576 { get; set; }

        public int? RGP2_IDREG_577 { get; set; }

        public int? RGP2_IDREG_578 { get; set; }

        public int? RGP2_IDREG_579 { get; set; }

        public int? RGP2_IDREG_580 { get; set; }

        public int? RGP2_IDREG_581 { get; set; }

        public int? RGP2_IDREG_582 { get; set; }

        public int? RGP2_IDREG_583 { get; set; }

        public int? RGP2_IDREG_584 { get; set; }

        public int? RGP2_IDREG_585 { get; set; }

        public int? RGP2_IDREG_586 { get; set; }

        public int? RGP2_IDREG_587 { get; set; }

        public int? RGP2_IDREG_588 { get; set; }

        public int? RGP2_IDREG_589 { get; set; }

        public int? RGP2_IDREG_590 { get; set; }

        public int? RGP2_IDREG_591 { get; set; }

        public int? RGP2_IDREG_592 { get; set; }

        public int? RGP2_IDREG_593 { get; set; }

        public int? RGP2_IDREG_594 { get; set; }

        public int? RGP2_IDREG_595 { get; set; }

        public int? RGP2_IDREG_596 { get; set; }

        public int? RGP2_IDREG_597 { get; set; }

        public int? RGP2_IDREG_598 { get; set; }

        public int? RGP2_IDREG_599 { get; set; }

        /// <summary>
        /// Position 99. Slots 501 to 600 form the first hundred and 601 to 700 the second.
        /// </summary>
        public int? RGP2_IDREG_600 { get; set; }

        public int? RGP2_IDREG_601 { get; set; }

        public int? RGP2_IDREG_602 { get; set; }

        public int? RGP2_IDREG_603 { get; set; }

        public int? RGP2_IDREG_604 { get; set; }

        public int? RGP2_IDREG_605 { get; set; }

        public int? RGP2_IDREG_606 { get; set; }

        public int? RGP2_IDREG_607 { get; set; }

        public int? RGP2_IDREG_608 { get; set; }

        public int? RGP2_IDREG_609 { get; set; }

        public int? RGP2_IDREG_610 { get; set; }

        public int? RGP2_IDREG_611 { get; set; }

        public int? RGP2_IDREG_612 { get; set; }

        public int? RGP2_IDREG_613 { get; set; }

        public int? RGP2_IDREG_614 { get; set; }

        public int? RGP2_IDREG_615 { get; set; }

        public int? RGP2_IDREG_616 { get; set; }

        public int? RGP2_IDREG_617 { get; set; }

        public int? RGP2_IDREG_618 { get; set; }

        public int? RGP2_IDREG_619 { get; set; }

        public int? RGP2_IDREG_620 { get; set; }

        public int? RGP2_IDREG_621 { get; set; }

        public int? RGP2_IDREG_622 { get; set; }

        public int? RGP2_IDREG_623 { get; set; }

        public int? RGP2_IDREG_624 { get; set; }

        public int? RGP2_IDREG_625 { get; set; }

        public int? RGP2_IDREG_626 { get; set; }

        public int? RGP2_IDREG_627 { get; set; }

        public int? RGP2_IDREG_628 { get; set; }

        public int? RGP2_IDREG_629 { get; set; }

        public int? RGP2_IDREG_630 { get; set; }

        public int? RGP2_IDREG_631 { get; set; }

        public int? RGP2_IDREG_632 { get; set; }

        public int? RGP2_IDREG_633 { get; set; }

        public int? RGP2_IDREG_634 { get; set; }

        public int? RGP2_IDREG_635 { get; set; }

        public int? RGP2_IDREG_636 { get; set; }

        public int? RGP2_IDREG_637 { get; set; }

        public int? RGP2_IDREG_638 { get; set; }

        public int? RGP2_IDREG_639 { get; set; }

        public int? RGP2_IDREG_640 { get; set; }

        public int? RGP2_IDREG_641 { get; set; }

        public int? RGP2_IDREG_642 { get; set; }

        public int? RGP2_IDREG_643 { get; set; }

        public int? RGP2_IDREG_644 { get; set; }

        public int? RGP2_IDREG_645 { get; set; }

        public int? RGP2_IDREG_646 { get; set; }

        public int? RGP2_IDREG_647 { get; set; }

        public int? RGP2_IDREG_648 { get; set; }

        public int? RGP2_IDREG_649 { get; set; }

        /// <summary>
        /// Position 149. Arithmetic with the lifted operators yields null as soon as any operand is
        /// null. For example, 5 + null + 7 gives null, not 12, so an aggregate over slots needs
        /// null handling first.
        /// </summary>
        public int? RGP2_IDREG_650 { get; set; }

        public int? RGP2_IDREG_651 { get; set; }

        public int? RGP2_IDREG_652 { get; set; }

        public int? RGP2_IDREG_653 { get; set; }

        public int? RGP2_IDREG_654 { get; set; }

        public int? RGP2_IDREG_655 { get; set; }

        public int? RGP2_IDREG_656 { get; set; }

        public int? RGP2_IDREG_657 { get; set; }

        public int? RGP2_IDREG_658 { get; set; }

        public int? RGP2_IDREG_659 { get; set; }

        public int? RGP2_IDREG_660 { get; set; }

        public int? RGP2_IDREG_661 { get; set; }

        public int? RGP2_IDREG_662 { get; set; }

        public int? RGP2_IDREG_663 { get; set; }

        public int? RGP2_IDREG_664 { get; set; }

        public int? RGP2_IDREG_665 { get; set; }

        public int? RGP2_IDREG_666 { get; set; }

        public int? RGP2_IDREG_667 { get; set; }

        public int? RGP2_IDREG_668 { get; set; }

        public int? RGP2_IDREG_669 { get; set; }

        public int? RGP2_IDREG_670 { get; set; }

        public int? RGP2_IDREG_671 { get; set; }

        public int? RGP2_IDREG_672 { get; set; }

        public int? RGP2_IDREG_673 { get; set; }

        public int? RGP2_IDREG_674 { get; set; }

        /// <summary>
        /// Position 174. Lifted comparisons against a null slot return false for &lt;, &gt;, &lt;=
        /// and &gt;=, so a threshold test such as slot &gt; 10 is false both when the value is
        /// small and when it is missing.
        /// </summary>
        public int? RGP2_IDREG_675 { get; set; }

        public int? RGP2_IDREG_676 { get; set; }

        public int? RGP2_IDREG_677 { get; set; }

        public int? RGP2_IDREG_678 { get; set; }

        public int? RGP2_IDREG_679 { get; set; }

        public int? RGP2_IDREG_680 { get; set; }

        public int? RGP2_IDREG_681 { get; set; }

        public int? RGP2_IDREG_682 { get; set; }

        public int? RGP2_IDREG_683 { get; set; }

        public int? RGP2_IDREG_684 { get; set; }

        public int? RGP2_IDREG_685 { get; set; }

        public int? RGP2_IDREG_686 { get; set; }

        public int? RGP2_IDREG_687 { get; set; }

        public int? RGP2_IDREG_688 { get; set; }

        public int? RGP2_IDREG_689 { get; set; }

        public int? RGP2_IDREG_690 { get; set; }

        public int? RGP2_IDREG_691 { get; set; }

        public int? RGP2_IDREG_692 { get; set; }

        public int? RGP2_IDREG_693 { get; set; }

        public int? RGP2_IDREG_694 { get; set; }

        public int? RGP2_IDREG_695 { get; set; }

        public int? RGP2_IDREG_696 { get; set; }

        public int? RGP2_IDREG_697 { get; set; }

        public int? RGP2_IDREG_698 { get; set; }

        public int? RGP2_IDREG_699 { get; set; }

        /// <summary>
        /// This is the last slot, position 199. The class declares nothing beyond it, so a value
        /// numbered past 700 has no property to hold it, and extending the range means adding
        /// properties by hand.
        /// </summary>
        public int? RGP2_IDREG_700 { get; set; }

    }
}
