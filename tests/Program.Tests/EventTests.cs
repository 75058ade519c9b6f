using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;
using data;
using form;
using main;
using UnityEngine;
using Xunit;

namespace Program.Tests
{
	// Events that run by their terms, as the map screen of a new game runs them.
	public class EventTests : IClassFixture<StartTests.Boot>
	{
		static void PressUntil(Func<bool> done) { MenuTests.PressUntil(done); }

		[Fact]
		public void AnEventWhoseTermHoldsIsStockedAndShowsItsForm()
		{
			ShopTests.WaitBoot();
			AppData ap = AppData.GetInstance();
			ap.NewGame(0, string.Empty, false, 0, false, null, 0);
			FormManager.GetInstance().ChangeCurrentForm(ap.frmGame_, false);
			EventData guide = ap.eventList_[EventData.EV_RALLY_ENTRY_GUIDE];	// its term: the menu's first opening (which finds the first cup) has run
			ap.eventList_[EventData.EV_FIRST_TALK].exeNum_ = 1;
			ap.eventList_[EventData.EV_MENU_OPEN].ExeEvent();

			PressUntil(guide.CheckEvent);
			Assert.Equal(guide.id_, ap.player_.delayEventStock_.ElementAt(0).eventID_);

			PressUntil(() => ap.player_.delayEventStock_.Size() == 0);
			SubForm top = FormManager.GetInstance().GetTopForm() as SubForm;
			Assert.Equal(SubForm.TYPE_NEW_TALK, top.type_);
			List<Talk.Obj> talks = (List<Talk.Obj>)typeof(SubForm).GetField("talkList_", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(top);
			Assert.Same(ap.talkList_[guide.moveScript_[0][1]], talks[0].parent_);
		}
	}
}
