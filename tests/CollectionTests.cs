/*
 * Tests build small named collections, tag editors and a 128-bit flag set, then assert on their
 * state after each step. Each test makes its own objects and shares no state with the others.
 */
using System;
using C1.FenleVel;
using Xunit;

namespace C1.Tests
{
	public class CollectionTests
	{
		[Fact]
		public void NamedItemsAreOwnedAndLookedUpByNameAndCopied()
		{
			// The constructor gets null here, and the assertions only use what the collection
			// itself keeps.
			TagListInputParamsItemCollection items = new TagListInputParamsItemCollection(null);
			TagListInputParamsItem a = new TagListInputParamsItem("a", 1);
			items.Add(a);
			items.Add(new TagListInputParamsItem("b", 2));
			Assert.Same(items, a.Owner);
			Assert.Equal(2, items["b"].Value);
			// A name that is not in the collection gives null instead of throwing.
			Assert.Null(items["c"]);

			TagListInputParamsItemCollection copy = new TagListInputParamsItemCollection(null);
			copy.AssignFrom(items);
			Assert.Equal(2, copy.Count);
			Assert.Equal("b", copy[1].Name);
			Assert.Equal(2, copy[1].Value);
			// AssignFrom builds new item objects with the same names and values, so the copy holds
			// different instances from the source.
			Assert.NotSame(items[1], copy[1]);

			items.Remove(a);
			// Removing an item also clears its owner, which the earlier Add had set.
			Assert.Null(a.Owner);
		}

		[Fact]
		public void NamedCollectionsRejectDuplicateNamesAndForeignItems()
		{
			TagListInputParamsItemCollection items = new TagListInputParamsItemCollection(null);
			TagListInputParamsItem a = new TagListInputParamsItem("a", 1);
			items.Add(a);
			Assert.Throws<ArgumentException>(() => items.Add(new TagListInputParamsItem("a", 2)));
			TagListInputParamsItem b = new TagListInputParamsItem("b", 2);
			items.Add(b);
			// Renaming an owned item to a name its collection already holds throws, so names stay
			// unique within one owner.
			Assert.Throws<ArgumentException>(() => b.Name = "a");
			// An item that already belongs to one collection can't be added to another one, and
			// removing an item the collection doesn't hold also throws.
			Assert.Throws<ArgumentException>(() => new TagListInputParamsItemCollection(null).Add(a));
			Assert.Throws<ArgumentException>(() => new TagListInputParamsItemCollection(null).Remove(b));

			// a renamed render object gives its old name up
			RenderArea area = new RenderArea();
			RenderText x = new RenderText();
			x.Name = "x";
			area.Children.Add(x);
			x.Name = "y";
			Assert.Equal(-1, area.Children.IndexOfName("x"));
			RenderText x2 = new RenderText();
			x2.Name = "x";
			area.Children.Add(x2);
			Assert.Equal(1, area.Children.IndexOfName("x"));
			// x is still a child, so taking back the name that x2 now holds throws.
			// Throws<Exception> matches only the base type, not ArgumentException.
			Assert.Throws<Exception>(() => x.Name = "x");
			// An empty name frees the old name in the lookup as well.
			x2.Name = "";
			Assert.Equal(-1, area.Children.IndexOfName("x"));
		}

		[Fact]
		public void TagInputParamsFollowTheTagType()
		{
			// a tag with only a name has no editor
			Assert.Null(new Tag("a").GetInputParams());

			// the numeric editor stores the value as the tag's declared type
			Tag tag = new Tag("n", 5, typeof(int));
			TagInputParams p = tag.GetInputParams();
			// The cast checks that an int tag gets a NumericUpDown as its editor.
			System.Windows.Forms.NumericUpDown control = (System.Windows.Forms.NumericUpDown)p.CreateControl(tag, 100);
			control.Value = 7;
			p.ControlValueToTag(control, tag);
			// NumericUpDown.Value is a decimal, so this equality with the int 7 holds only if
			// ControlValueToTag converts the value back to int.
			Assert.Equal(7, tag.Value);
		}

		[Fact]
		public void BitVectorKeepsBitsAboveSixtyFourApartFromTheLowBits()
		{
			BitVector128 bits = new BitVector128();
			bits.SetBit(0, true);
			// Clearing bit 64 must leave bit 0 set, which shows the high half is stored apart from
			// the low half.
			bits.SetBit(64, true);
			bits.SetBit(64, false);
			Assert.True(bits.IsBitSet(0));
			Assert.False(bits.IsBitSet(64));

			// the flags go through a decimal and back, also with all the low bits set
			for (int bit = 0; bit < 64; bit++)
				bits.SetBit(bit, true);
			bits.SetBit(65, true);
			BitVector128 copy = new BitVector128();
			copy.SetValue(bits.GetValue());
			// Bits 63 and 65 sit on each side of the 64-bit boundary. Bits 64 and 66 check that
			// the round trip set nothing extra.
			Assert.True(copy.IsBitSet(63) && copy.IsBitSet(65));
			Assert.False(copy.IsBitSet(64) || copy.IsBitSet(66));
		}
	}
}
