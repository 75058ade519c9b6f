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

		static bool booted_;

		// The boot done once (a test here leaves the map on top, where the boot left the title).
		static void Boot()
		{
			if (!booted_) ShopTests.WaitBoot();
			booted_ = true;
		}

		[Fact]
		public void AnEventWhoseTermHoldsIsStockedAndShowsItsForm()
		{
			Boot();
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

		// The events that find an advert (event 45) and a research (event 49) make them available, the research shown found.
		[Fact]
		public void EventsFindAnAdvertAndAResearch()
		{
			Boot();
			AppData ap = AppData.GetInstance();
			ap.NewGame(0, string.Empty, false, 0, false, null, 0);
			FormManager.GetInstance().ChangeCurrentForm(ap.frmGame_, false);
			Advert advert = ap.advertList_[Array.Find(ap.eventList_[45].moveScript_, s => s[0] == EventData.EVENT_TYPE_FIND_AD)[1]];
			Invention research = ap.inventionList_[Array.Find(ap.eventList_[49].moveScript_, s => s[0] == EventData.EVENT_TYPE_FIND_INVENTION)[1]];
			Assert.Equal(new[] { 1, 1 }, new int[] { advert.find_, research.find_ });

			bool shown = false;
			foreach (int id in new[] { 45, 49 }) {
				ap.eventList_[id].ExeEvent();
				PressUntil(() => {
					shown |= (FormManager.GetInstance().GetTopForm() as SubForm)?.type_ == SubForm.TYPE_FIND_INVENTION;
					return ap.player_.delayEventStock_.Size() == 0 && FormManager.GetInstance().GetTopForm() is GameForm;
				});
			}

			Assert.Equal(new[] { 0, 0 }, new int[] { advert.find_, research.find_ });
			Assert.True(shown);
		}

		// The lobby's clerk, called as for a guest staying the night, steps out with its talk (event 7, which runs once): its
		// next step does not queue it again, nor take the view back to the clerk.
		[Fact]
		public void TheLobbyClerksTalkIsQueuedOnceAsItStepsOut()
		{
			Boot();
			AppData ap = AppData.GetInstance();
			ap.NewGame(0, string.Empty, false, 0, false, null, 0);
			FormManager.GetInstance().ChangeCurrentForm(ap.frmGame_, false);
			ap.eventList_[EventData.EV_FIRST_TALK].exeNum_ = 1;
			game.map.Building lobby = ap.player_.map_.hotelBuildTypes_[ChipModel.HOTEL_BUILD_TYPE_LOBBY][0];
			game.map.Building.Clerk clerk = lobby.clerks_.Find(c => c.modelID_ == 1);
			List<int[]> script = (List<int[]>)typeof(GameForm).GetField("script_", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(ap.frmGame_);

			ap.player_.map_.CallLobby();
			for (int f = 0; f < 400 && clerk.step_ != 3; f++) {	// its talks turned over (a key on the map would open what stands under the cursor)
				Input.SetKey(KeyCode.Return, f % 4 == 0 && !(FormManager.GetInstance().GetTopForm() is GameForm));
				MenuTests.Frame();
			}
			Input.SetKey(KeyCode.Return, false);

			Assert.Equal(3, clerk.step_);
			Assert.Equal(1, ap.eventList_[7].exeNum_);
			Assert.Empty(script);
		}

		// The event of guests found shows each of them (a head and a body).
		[Fact]
		public void TheEventOfGuestsFoundShowsEachOfThem()
		{
			Boot();
			AppData ap = AppData.GetInstance();
			ap.NewGame(0, string.Empty, false, 0, false, null, 0);	// the guests of a game

			int one = EventImages(new List<Customer> { ap.customerList_[0] }), two = EventImages(new List<Customer> { ap.customerList_[0], ap.customerList_[1] });

			Assert.Equal(one + 2, two);
		}

		// The idea event (a research becomes possible) and a news item (its headline in a balloon; a news picture names
		// pen6.png) show the secretary the player has chosen.
		[Fact]
		public void TheIdeaEventAndANewsItemShowTheChosenSecretary()
		{
			Boot();
			AppData ap = AppData.GetInstance();
			ap.sysSave_.ints[22] = 1;
			try {
				SubForm idea = SubForm.MakeEvent(Array.Find(ap.evMessageList_, m => m != null && m.type_ == EvMessage.TYPE_IDEA), "");
				FormManager.GetInstance().Push(idea);
				MenuTests.Frame();
				int with = Images(), without = ImagesWithout(ap.resHisyo_, ap.hisyoList_[1].eventIdea_);
				FormManager.GetInstance().Pop(idea);
				Assert.Equal(with - 1, without);

				SubForm news = SubForm.MakeNews(0, "");
				FormManager.GetInstance().Push(news);
				MenuTests.Frame();
				with = Images();
				Assert.Contains(UnityEngine.Frame.Texts, t => t.text == ap.newsList_[0].headLine_);
				without = ImagesWithout(ap.resHisyo_, ap.hisyoList_[1].eventPen6_);
				FormManager.GetInstance().Pop(news);
				Assert.Equal(with - 1, without);
			} finally {
				ap.sysSave_.ints[22] = 0;
			}
		}

		// A won cup or a found spot in an event's terms does not settle them: a later term that fails still holds the event back.
		[Fact]
		public void ATermAfterAWonCupOrAFoundSpotStillCounts()
		{
			Boot();
			AppData ap = AppData.GetInstance();
			ap.NewGame(0, string.Empty, false, 0, false, null, 0);
			ap.rallyDataList_[0].clearNum_ = 1;
			ap.spotList_[0].active_ = true;
			int[] moreMoney = { EventData.TERM_MONEY, (int)ap.player_.GetMoney() + 1, 1 };

			Assert.True(EventData.Term(new[] { new[] { EventData.TERM_RALLY_CLERA, 0 }, new[] { EventData.TERM_SPOT, 0 } }));
			Assert.False(EventData.Term(new[] { new[] { EventData.TERM_RALLY_CLERA, 0 }, moreMoney }));
			Assert.False(EventData.Term(new[] { new[] { EventData.TERM_SPOT, 0 }, moreMoney }));
		}

		static int EventImages(List<Customer> found)
		{
			SubForm ev = SubForm.CreateFindCustoemr(found, "");
			FormManager.GetInstance().Push(ev);
			MenuTests.Frame();
			int images = Images();
			FormManager.GetInstance().Pop(ev);
			return images;
		}

		static int Images()
		{
			MenuTests.Frame();
			return UnityEngine.Frame.Images;
		}

		// The images of a frame in which one picture of a pack draws nothing.
		internal static int ImagesWithout(bririlin.unity.ui.ResourceManager res, int image)
		{
			bririlin.unity.ui.Image own = res.img[image], none = bririlin.unity.ui.Image.CreateImage(1, 1);
			none.Dispose();
			res.img[image] = none;
			int images = Images();
			res.img[image] = own;
			return images;
		}
	}
}
