namespace Helium.FilenameToTag
{
    /// <summary>
    /// Built-in template lists. Placeholders are field names in double braces, and the text between
    /// them is the separator text a name has to contain.
    /// </summary>
    public static class FilenameToTagTemplates
    {
        public static readonly string[] StandardTemplates =
        [
            /*Templates from Picard*/

            
            /*Track* Title [Remix] (possibly with a comment at the end), starting with a bunch of letters and a - somewhere at the beginning*/
            "{{track}}-{{artist}}-{{title}}-{{delete}}",
            "{{track}}-{{artist}}-{{title}} [{{remix}}]",
            /*Track* Artist - Title (Remix)*/
            "{{track}} {{artist}} - {{title}}  {{remix}}",
            /*Track - Dimitri Vegas & Like Mike & MVSTLOVE - Grillz (Boca Sox remix)*/
            "{{track}} - {{artist}} - {{title}}[{{remix}}]",
            /*Track Artist-Title[Remix]*/
            "{{track}} {{artist}}-{{title}}[{{remix}}]",
            /*Track Artist-Title  Remix*/
            "{{track}} {{artist}}-{{title}}  {{remix}}",
            /*Track Title [Remix]*/
            "{{track}} {{title}} [{{remix}}]",
            /*Track - Artist - Title (Remix)*/
            "{{track}} - {{artist}} - {{title}} ({{remix}})",
            /*Track Artist - Title (Remix)*/
            "{{track}} {{artist}} - {{title}} ({{remix}})",
            /*Track Artist-Title (Remix)*/
            "{{track}} {{artist}}-{{title}} ({{remix}})",
            /*Track Artist-Title*/
            "{{track}} {{artist}}-{{title}}",
            /*Artist - Title [Remix] [Comment]*/
            "{{artist}} - {{title}} [{{remix}}] [{{delete}}]",
            /* Artist - Title-CurrentYear */
            "{{artist}} - {{title}}-{{releaseyear}}-{{delete}}",
            /*Artist   Title  Remix*/
            "{{artist}}   {{title}}  {{remix}}",
            /*Artist-Title [Remix]*/
            "{{artist}}-{{title}} [{{remix}}]",
            /*Track - Artist - Title(Remix)*/
            "{{track}} - {{artist}} - {{title}}({{remix}})",
            /*Track - Album - Artist - Title[Subtitle](Remix)*/
            "{{track}} - {{album}} - {{artist}} - {{title}}[{{subtitle}}]({{remix}})",
            /*04. Belinda Carlisle - Heaven is a Place on Earth (Shep Pettibone 12'' mix)*/
            "{{track}}. {{artist}} - {{title}} [{{subtitle}}] ({{remix}})",
            /*160. Led Zeppelin - Ramble On (John Bonham) [Plastic Ono Band Live Peace in Toronto 1969] (Original)*/
            "{{track}} - {{artist}} - {{title}} [{{subtitle}}] ({{remix}})",
            /*10-The Clash-Rock the Casbah (Beatmasterz 12'' mix)*/
            "{{artist}} - {{track}} - {{title}} ({{subtitle}})[{{remix}}]",
            /*Production A - The Production A - Superman (Leslie von Dahmen Remix)*/
            "{{album}} - {{track}} - {{artist}} - {{title}} - ({{remix}})",
            /*Production A - The Production A - Superman (Leslie von Dahmen Remix)*/
            "{{album}} - {{track}} - {{artist}} - {{title}} ({{remix}})",
            /* 12-26. Kty & Andy Lau-Touch Me-(Touch Me Touch Me)You Complete Me OST-2003*/
            "{{track}}-{{artist}}-{{title}} ({{remix}} {{bpm}}bpm)",
            /* (Sam&Novik)-Heaven-cd2-17-09. Starlight Dream*/
            "({{artist}})-{{album}}-cd{{cd}}-{{track}}-{{title}}",
            /* 98 - Baggar Goes 12 - Stella Project - Bassline Junkie [JC Mix]*/
            "{{track}} - {{artist}} - {{title}} [{{remix}}]",
            /* 98 - Baggar Goes 12 - Stella Project - Bassline Junkie [JC Mix]*/
            "{{track}} - {{artist}} - {{title}} [{{subtitle}}]",
            /* 69 - Umek - Black Lines (Cocktail D'Amore Rmx)*/
            "{{track}} - {{artist}} - {{title}} ({{subtitle}})",
            /* 08 - [Remix] Roger Voudouris MURDER FAMILY - Sugar, Light & Your Mind*/
            "{{track}} - ({{subtitle}}) {{title}} - {{artist}}",
    
            /* The Killers/[2012] Catch Your Breath (Milky Way/Kody Nielson Radio Edit)*/
            "{{track}} - {{artist}} - {{album}} - {{title}}",
            "{{track}} {{artist}} - {{title}} ({{remix}})",
            "{{track}} - {{artist}}-{{title}} ({{remix}})",
            "{{track}}. {{artist}} - {{title}} ({{remix}})",
            "{{track}}. {{artist}} - {{title}} ({{subtitle}})",
            "{{track}}-{{artist}} - {{title}} ({{remix}})",
            "{{track}}-{{artist}}-{{title}}  {{remix}}",
            "{{track}}-{{artist}}-{{title}} ({{remix}})",
            "{{track}}-{{artist}}-{{title}}-({{remix}})",
            "{{track}}-{{artist}}-{{title}}-({{remix}}",
            "{{track}}-{{artist}}-{{title}}({{remix}})",
            /* 12 The Calloway Story-Little Eva-The Loco-Motion-1992*/
            "{{track}} - {{album}} - {{artist}} - {{title}}",
            /* 04-DJ Den-The Secret(DJ Den At Pump Leicester U.K. Mix)[2003]*/
            "{{artist}}-{{track}}-{{title}} ({{remix}})",
            /* 06-Jason Mraz-I'm Yours(Otto & [2010]*/
            "{{artist}}-{{track}}-{{title}}({{remix}})",
            /* 12 The Humpers - Boombadaboom*/
            "{{album}} ({{track}}) {{artist}} - {{title}}",
            /* DJ Antoine - Track 06 - Wanna Be Your DJ (Bassjunkeez Radio Mix) [2014]*/
            "{{album}} - {{track}} - {{artist}} - {{title}}",
            /* 10 - 2Play - Let The Beat Play (Jens O & Anthony Acid Rmx)*/
            "{{artist}} - {{track}} - {{title}} [{{remix}}]",
            "{{artist}} - {{track}} - {{title}}[{{remix}}]",
            /* 12 Sash!-It's My Life*/
            "{{artist}} - {{track}} - {{title}} ({{subtitle}})",
            /* Labrinth - Sound Of Silence - CD 1 - Track 02 - On My Knees (* Like*/
            "{{artist}} - {{album}} - {{track}} - {{title}}",
            /* Horns of Jericho * The Paragon Series-CD-6 * SSG017-01 * Tannhauser Overture.*/
            /* Devo - Cool Memories volume 3-CD-cool memo-chapter 3-10-Smart patrol-mack the knif*/
            /* Mike Posner - On My Mind - CD [2016] and [15] - 04 - I Took A Pill In Ibiza*/
            "{{artist}} - {{title}} [{{subtitle}}] CD {{cd}}",
            /* 02 - Marusha - Life In The Pulse (Mind Ventures Off To The Other Side)(1996)*/
            "{{track}} - {{title}} ({{remix}}) {{recordingyear}}",
            "{{track}} - {{title}} ({{subtitle}}) {{recordingyear}}",
            /* The Saints-In Marbles-03-No Time.*/
            /* Sukkerspinn-Maanedens Sukkerspinn December-02-Hokus Pokus*/
            /* 4 Hero-Two Pages (The Grand Dub Incident)*/
            "{{artist}} - {{title}} ({{subtitle}}) ({{remix}})",
            "{{artist}} - {{title}} [{{subtitle}}] ({{remix}})",
            /* 03 - DMaX - The Barcardi Groove - 12 Instrumental*/
            /* 15 - The Wallas - Black Magic (Hammerfall Extended)*/
            "{{track}}-{{artist}} - ({{title}})",
            /* Led Zeppelin - Mothership cd 4 track 11 - When The Levee Breaks.mp3*/
            /* Led Zeppelin - 1970 - Led Zeppelin III (1999)/CD2 - Bron-Yr-Aur_We_Have_Time_Enough*/
            /* U2 - 2004 - How To Dismantle An Atomic Bomb (Deluxe Version)/CD2 - 01 Boy (Live)*/
            "{{track}} - {{artist}} - {{title}}",
            /* 11 - Central Cee - Man Of My Word (Jayceon Clay & JetsonMade Remix).mp3*/
            "{{track}} - {{artist}}({{remix}})",
            /* 04. Vincent De Moor feat. Romina - Parla Mi D'Amore (Oliver Moldan & Jan Nitzsche 2000 Remix).mp3*/
            /* 02. Jimmi Davis & Tony Stagg - No More Dancing (Liam Keegan Re-Work).mp3*/
            "{{track}}. {{artist}} - {{title}}",
            /* 15 ATC Serenity - Inna My Life (dub).mp3*/
            "{{track}} {{artist}} - {{title}}",
            /* 04 Sharam - Track Not Found - Track Not Found (Flops Edit).mp3*/
            "{{track}} - {{artist}}-{{title}}",
            /* 03-savin-let me love you (speedy j mix).mp3*/
            /* 04-union city willies-lively up yourself (mfs mix).mp3*/
            /* 05-added:11/16/2022.mp3*/
            /* 05-method man-i'll be there for you-your arms of comfort.mp3*/
            /* 08-steve from brum - track 08 - added 08 07 22 [2018].mp3*/
            "{{track}}-{{artist}}-{{title}}",
            /* 10 - Harry Wright - Track 10 - added 26 03 2023.mp3"*/
            "{{track}} - {{title}} [{{subtitle}}]",
            /* 06 May-Lee - Dun Doo Doo Daata Daata Daata (Cross Road Exit Version i.e Aesthetic East Village Vibe).mp3*/
            "{{track}} - {{album}} - {{artist}} - {{title}} [{{remix}}]",
            /*  04. Anotherj - Universe (Frank Vandal & Valentino Merlino Dub).mp3*/
            "{{track}}-{{title}} ({{remix}})",
            /* 01 - Panjabi MC - Mundian To Bach Ke (Ralphi Rosario Radio) [2003].mp3*/
            "{{track}} {{title}} ({{remix}})",
            /* DJ Antoine - Track 01 - Welcome To St. Tropez (Def Mix Radio) [2014].mp3*/
            "{{track}}.{{title}} ({{subtitle}})",
            /* 06. Jason Mraz - Make It Mine (Jump Smokers 2010 Mix).mp3*/
            "{{track}}. {{title}} ({{remix}})",
            /* 04 - Laurent Wolf - Hit Me Baby One More Time (Mousse T. RMX Radio).mp3*/
            /* 06 - Laurent Wolf - I Get Around (Murder Disco Remix).mp3*/
            "{{track}} - {{title}} ({{remix}})",
            /* 06 - Ultra.Nate - Ready For Love (Soul Avengers Dub).mp3*/
            /* DJ Antoine - Track 07 - 2004 - SUnShiNE 2004 [2004].mp3*/
            "{{track}} - {{title}} ({{subtitle}})",
            /* 07 - Roy Davis Jr. Feat Peven Everett - Gabrielle (S'Express Remix) [2001].mp3*/
            "{{track}} ({{artist}}) - - {{title}}",
            /* [190a]_Jurassic_5_-_Freestyle*/
            /* (13)_Jurassic_5_-_What_Ya_Mean_(Instrumental Version)*/
            /* (10)_Jurassic_5_-_Work_It_Out*/
            /* 13_Nicki_Minaj_-_The_Night_Is_Still_Young_(Instrumental)*/
            "[{{track}}] {{artist}} - {{title}}",
            "({{track}}) {{artist}} -- {{title}}",
            /* Billie Eilish - Track 04 - Therefore I Am.mp3*/
            "{{artist}} - {{track}} - {{title}}",
            /* DJ Antoine - Track 04 - Sunshine In Your Eyes (P.A.C.K. Remix Radio).mp3*/
            /* DJ Antoine - Track 09 - 2:24 AM (WhatAScene Dub) [2013].mp3*/
            "{{artist}} - {{track}}-{{title}}",
            /* Adana Twins-Follow Me*/
            "{{artist}}-{{track}}-{{title}}",
            /* [KitRobert2013-02-17]_DaftPunk_-_Revolution_2(KitRobertMeltdown)*/
            "[{{artist}}] [{{track}}] - {{title}}",
            /* Felix_Da_Housecat-It_Feels_So_Good_(Reinier_Zonneveld_and_R_Prime_8_Reshape)*/
            "{{artist}} - {{title}} ({{remix}})",
            /* 24 MariahCarey_-_SantaClaus-IsComingToTown(DavidJeffersonMc8Radioremix)2022*/
            "{{track}} - {{title}} {{recordingyear}}",
            /* White Stripes - Seven Nation Army [2003] Meltdown/Kit Robert*/
            "{{artist}} - {{album}} - {{title}}",
            /* Mary Chapin Carpenter³MeteorShower³1997*/
            "{{artist}} - {{title}}({{remix}})",
            /* 17-Nick Schofield (DJ Outlaw)-In The Blood Feat.KiieOff (remixbypaulmcgarrick)*/
            "{{artist}}-{{title}}  {{remix}}",
            /* 09-Nick Schofield (DJ Outlaw)-In The Blood Feat.KiieOff (remixbypaulmcgarrick)*/
            "{{artist}}-{{title}} ({{remix}})",
            /* Anton Powers-I Thought I Knew You-(Extended Mix 1)*/
            "{{artist}}-{{title}}-({{remix}})",
            /* 21 - THIS IS TOO GAY (TROLLi Remix).mp3*/
            /* 12 - TikTok (CARBON a.k.a SAS Remix).mp3"*/
            "{{artist}}  {{title}} ({{remix}})",


            /* Gwen Stefani - Sweet Escape - CD 1 - Track 08 - So In Luv [feat_ Akon] [2006].mp3*/
            "{{artist}} - {{title}} [{{remix}}]",
            /* 15 Charlotte_Church_-_Gabriel's_Oboe-(John_Debney_&_Alan_Silvestri)_[Danielviolin]*/
            /* 09 - E-40 - Choosing My Life (Extended Mix).mp3*/
            "{{artist}} - {{title}} ({{subtitle}})",
            /* 02 - DJ Felli Fel & The Cube Guys - What & Go Kart.mp3 */
            "{{artist}} - {{title}} [{{subtitle}}]",
            /* (16)_Jurassic_5_-_Quality_Control*/
            /* (DJ_Kryptic)-Godfather_of_the_House-(Soulmate_feat._Gimmy_Kert-J_Grand_Piano_MIX)*/
            "({{artist}}) - {{title}} ({{remix}})",
            /* Labrinth - Sound Of Silence - CD 1 - Track 24 - When I Get Alone With You [feat_ [2015].mp3*/
            /* (DJ_Kryptic)-Godfather_of_the_House-(Soulmate_feat._Gimmy_Kert-J_Grand_Piano_MIX)*/
            "({{artist}}) {{title}} ({{remix}})",
            /* (05)_Jurassic_5_-_A_Day_At_The_Races*/
            /* (Fragma)_-_Everything (Wideboys_Remix).mp3*/
            "({{artist}}) {{title}} ({{remix}}",
            /* (Fragma)-Everything (Wideboys_Remix)*/
            "({{artist}})-{{title}}  {{remix}}",
            /* (Fragma)-Everything (Wideboys_Remix)*/
            "({{artist}})-{{title}} {{remix}}",
            /* 52 Afrojack Feat. ex-Girlfriend vs. Play Paul & Sidney S - Who's Ya Daddy (Ficano*/
            "{{title}} [{{subtitle}}] ({{remix}})",
            /* 01 - Darren Styles - You'll Be Under Me (Radio Edit).mp3"*/
            /* 11 - Destra - Sleep When Your Dead (Natural Born Killaz remix).mp3*/
            /* 07-rammstein-ich-tanz-allein-(geistbeat-remix).mp3*/
            "{{track}} - {{title}}",
            /* 03-ted_leo_and_the_pharmacists_-_dance_mother_fucker_dance*/
            /* 11-velocity-the_text (radiohead remix)*/
            "{{track}}-{{title}}",
            /* 21 - THIS IS TOO GAY (TROLLi Remix).mp3*/
            "{{track}}. {{title}}",
            "{{track}}.{{title}}",
            /* 05 James Arthur-Crazy*/
            "{{track}} {{title}}",
            /* [13] 2Pac & The Notorious B.I.G - Runnin* (Dying Is Easy)*/
            /* [Pete St. john]_Black_Denim_Trousers_And_Motorcycle_Boots*/
            "[{{artist}}] - {{track}}",
            /* The Human League - Don't You Want Me*/
            "{{title}} ({{remix}})",
            /* 02_queen_-_the_invisible_man [2006]*/
            /* 10_the yellowcard-ocean avenue [2003]*/
            "{{artist}} - {{title}}",
            /* (DJ_Https)_-_Na_Na_Na_Na_feat._Atomic_Kitten-(Remix)_(Keemotion_Bootleg)*/
            "{{artist}}-{{title}}",
            /* (Doris_Day)-New_York_State_of_Mind-(At_The_Copa)*/
            "({{artist}})-{{title}}",
            "({{artist}}) - {{title}}",
            "({{artist}}) {{title}}",
            /* (Doris_Day)Let_Me_Go_Lover-(St_Louis_Woman)*/
            "{{artist}} {{title}}",
            /* (Fragma)_-_Everything (Wideboys_Remix).mp3*/
            "{{title}} ({{remix}})",
            /* 11 - Darren Styles - Forever (Radio Edit).mp3*/
            "{{title}} ({{subtitle}})",
            /* (Fragma)_-_Everything (Wideboys_Remix).mp3*/
            "{{title}} [{{remix}}]",
            /* 10 - Benny Benassi - Who Let The Dogs Out (Original).mp3*/
            "{{title}} [{{subtitle}}]",
            /* 59f6c60d-9aa4-42a6-89c4-cd32252b9aba_-_Everything_(Wideboys_Remix)*/
            "[{{artist}}] {{title}}",
            /* 04. Diesel - Triangle Man (Dub).mp3*/
            /* Union City Willies - Up Sees Me (Mfs Version).mp3*/
            /* Sylvester - Do Ya Wanna Funk (2009 Remastered Version).mp3*/
            "{{title}}",
            /* 06_queen_-_the_invisible_man [1999]*/
            "{{track}}"
        ];

        /// <summary>
        /// Directory templates, used only in FullPath mode. Each one is prefixed to every file
        /// template in turn, with the outer loop over this list. So an earlier directory template
        /// wins even when a later one would pair with a better file template. Each entry ends in
        /// one backslash (written "\\" in the literal), which separates the folder part from the
        /// file part once they are concatenated. Inner backslashes span further folder levels; for
        /// example, "{{releaseyear}}\\{{albumartist}} - {{album}}\\" covers two. With these 18
        /// entries and N file templates, a name that matches nothing costs 18 × N checks plus N
        /// more in the plain file pass. With 150 file templates that is 2,850 checks. More specific
        /// entries must stay above the catch-all "{{albumartist}}\\{{album}}\\".
        /// </summary>
        public static readonly string[] DirTemplates =
        [
            /*Templates from Picard*/
            "{{albumartist}} - {{album}} ({{albumsubtitle}})-({{CATALOGNUMBER}})-{{releaseyear}}\\",
            "{{releaseyear}}\\{{albumartist}} - {{album}}({{totalcds}} CD)\\CD {{cd}}\\",
            "{{albumartist}} - {{releaseyear}} - {{album}}\\",
            "{{releaseyear}}\\{{albumartist}} - {{album}}\\CD {{cd}}\\",
            "{{releaseyear}} VA - {{album}} ({{delete}})\\CD {{cd}}\\",
            /* Directory-template*/
            "{{releaseyear}} {{album}} ({{totalcds(l)}}CD)\\CD{{cd(l)}}\\",
            "{{releaseyear}}\\{{albumartist}} - {{album}}\\",
            "{{albumartist}} - {{album(l)}}({{totalcds}} CD)\\CD {{cd}}\\",
            "{{albumartist}} - {{album}} [{{releaseyear}}] {{delete}}\\",
            "{{albumartist}} - {{album}}-{{releaseyear}}\\",
            "{{albumartist}} - {{album}} {{releaseyear}}\\",
            "{{album}} ({{releaseyear}})-{{delete}}\\CD{{cd(l)}}\\",
            "{{albumartist}}-{{album}}-{{delete}}-{{releaseyear}}\\",
            "{{releaseyear}} {{album}}\\CD{{cd(l)}}\\",
            "{{delete}} - {{album}}\\CD{{cd(l)}}\\",
            "{{albumartist}} - {{album}}\\",
            "{{albumartist}}-{{album}}\\",
            "{{albumartist}}\\{{album}}\\"
        ];

    }
}
