/*
 * Represents one cell of an isometric map: its base type, ground model and frame, wall frame,
 * development data, and any building or lift node standing on it. Grid indices ax_ and ay_ are
 * projected to screen coordinates, which drive drawing, bounding boxes and elevation lookups on
 * the owning map. Save, Load and UnPack share one field order, so they must change together.
 * UpdateNeighborRouteCost combines this cell's exit rules (CheckThisObj, CheckWall) with the
 * neighbour's entry rules into per-direction costs. Several methods return static scratch arrays
 * that the next call overwrites.
 */
using bririlin.unity.ui;
using System;
using String = System.String;

namespace game.map {
public  class MapChip  :  ChipExBase {
/// <summary>
/// Values for baseType_. IsWalkBaseType accepts all of them except BASE_TYPE_NONE and
/// BASE_TYPE_SUMMIT, while IsShow, IsDestruct and CheckBuildFloor single out HOTEL and PISTE.
/// </summary>
public  const int  BASE_TYPE_NONE  =  0;
public  const int  BASE_TYPE_SIDE_WALK  =  1;
public  const int  BASE_TYPE_HOTEL  =  2;
public  const int  BASE_TYPE_PISTE  =  3;
public  const int  BASE_TYPE_ROADWAY  =  4;
public  const int  BASE_TYPE_CROSS_WALK  =  5;
public  const int  BASE_TYPE_SUMMIT  =  6;
public  const int  BASE_TYPE_ALWAYS_HARVEST  =  7;
/// <summary>
/// -1 means no wall. Otherwise IsWall is true, and wallFrame_ / 2 is what CheckWall compares
/// against a direction.
/// </summary>
public  int  wallFrame_  =  -1;
/// <summary>
/// IsDestruct and CheckBuildFloor both require this to be -1.
/// </summary>
public  int  hideID_  =  -1;
public  bool  roomDark_  =  false;
public  int  baseType_  =  0;
public  game.map.Map  map_  =  null;
/// <summary>
/// Every cell a building covers refers to the same object, and parent_ names the one cell that
/// draws it and counts as its origin.
/// </summary>
public  game.map.BuildBase  building_  =  null;
public  bool  noBuild_  =  false;
/// <summary>
/// Index pair into apdat_: element 0 selects developArea_ and element 1 selects developChip_. A
/// negative element 1 means an area without a chip, and null means the cell is not developed.
/// </summary>
public  int [] develop_  =  null;
public  int  lightArea_  =  0;
/// <summary>
/// When true, IsSlope and IsSlopeEdge report false, and DrawOffScreen draws model 0's ground
/// whatever groundID_ is.
/// </summary>
public  bool  liftGround_  =  false;
public bool  IsWall(    ) {
return !((  wallFrame_  ==  -1));
}

public  data.DevelopChip  GetDevelopChip (     ) { //MethodDecl
// Returns null both when develop_ is null and when its chip slot is negative, so a developed area
// can still lack a chip.
if ((  develop_  ==  null ) || (  develop_[1]  <  0 )){
return null;
}
return ChipExBase.apdat_.developChip_[develop_[1]];
}

public  data.DevelopArea  GetDevelopArea (     ) { //MethodDecl
if (  develop_  ==  null ) {
return null;
}
return ChipExBase.apdat_.developArea_[develop_[0]];
}

/// <summary>
/// Rounds ax_ down to a multiple of 3, e.g. ax_ 7 gives 6. The result is -1 when the cell has no
/// develop area.
/// </summary>
public  int  GetDevelopAx (     ) { //MethodDecl
if (  GetDevelopArea()  ==  null ) {
return -1;
}
return (ax_/3)*3;
}

public  int  GetDevelopAy (     ) { //MethodDecl
if (  GetDevelopArea()  ==  null ) {
return -1;
}
return (ay_/3)*3;
}

/// <summary>
/// Only cells occupied by a Building consult its model; lift nodes and empty cells return false.
/// </summary>
public bool  IsHarvestChip (    bool hotel=true) {
if (!(  building_  is  game.map.Building )) {
return false;
}
return  ((  game.map.Building )building_).GetModel().IsPisteHarvestChip( hotel );
}

 /**
	 * コンストラクタ。
	 */
public MapChip(game.map.Map  map,int  ax,int  ay)  : base ( ax, ay ) {
map_  =  map;
}

/// <summary>
/// Isometric projection: x grows with ax_ and shrinks with ay_, while y_ grows with both. E.g. ax_
/// 3 and ay_ 1 give x = 2*STEP_X and y = 4*STEP_Y.
/// </summary>
public override int  x_  {
get  {
return ((this.ax_*game.map.Map.STEP_X)-(this.ay_*game.map.Map.STEP_X));
}

}

public override int  y_  {
get  {
return ((this.ay_*game.map.Map.STEP_Y)+(this.ax_*game.map.Map.STEP_Y));
}

}

/// <summary>
/// Shared by every cell, so the array returned by GetCellCenter, and by GetVisitPos without a
/// Building, is overwritten on the next call; copy it before calling again.
/// </summary>
private static int [] getCellCenterTmp_  =  new int [ 2 ];
public  int [] GetCellCenter (     ) { //MethodDecl
getCellCenterTmp_[ 0 ]  =  this.x_+game.map.Map.STEP_X;
getCellCenterTmp_[ 1 ]  =  this.y_+game.map.Map.STEP_Y;
return  getCellCenterTmp_ ;
}

/// <summary>
/// A Building chooses its own visit position by index. Any other cell, including one holding a lift
/// node, falls back to its centre.
/// </summary>
public  int [] GetVisitPos (int  index) { //MethodDecl
if (!(  building_  is  game.map.Building )) { //IfStatement
return this.GetCellCenter();
}
return  (( game.map.Building )building_).GetVisitPos( index );
}

/// <summary>
/// Reads fields in exactly the order Save writes them; if the two drift apart, every later value in
/// the stream is misread.
/// </summary>
public override void Load(java.io.InputStream ism){ //MethodDecl
this.baseType_  =  bririlin.unity.util.StreamUtil.ReadInt( ism );
this.groundID_  =  bririlin.unity.util.StreamUtil.ReadInt( ism );
this.groundFrame_  =  bririlin.unity.util.StreamUtil.ReadInt( ism );
this.develop_  =  ext.util.Lib.ReadIntArray( ism );
this.hideID_  =  bririlin.unity.util.StreamUtil.ReadInt( ism );
}

public override void Save(java.io.OutputStream os){ //MethodDecl
bririlin.unity.util.StreamUtil.WriteInt(  os ,  this.baseType_ );
bririlin.unity.util.StreamUtil.WriteInt(  os ,  this.groundID_ );
bririlin.unity.util.StreamUtil.WriteInt(  os ,  this.groundFrame_ );
ext.util.Lib.WriteIntArray (  os ,  this.develop_ );
bririlin.unity.util.StreamUtil.WriteInt(  os ,  this.hideID_ );
}

/// <summary>
/// Restores only baseType_, groundID_ and groundFrame_ from a string; develop_, hideID_ and the
/// building keep their current values.
/// </summary>
public  void  UnPack (string  str) {
var  stream  =  new ext.util.StringArrayStream( str );
this.baseType_  =  stream.GetInt();
this.groundID_  =  stream.GetInt();
this.groundFrame_  =  stream.GetInt();
}

 /**
	 * 建築物を建てます。
	 *
	 * @param modelID モデルID
	 */
public void  Build(int  modelID,sbyte  isBuild,sbyte  dir,int  lampColor=0,int  exDir=-1,bool  dummy=false) {
// modelID must be a valid index into chipModelList_. A non-dummy build also sets the model's new_
// flag.
var  model=  ChipExBase.apdat_.chipModelList_[ modelID ];
if (!dummy) {
model. new_  =  1;
}
// Any previous occupant is disposed first, so a model of type_ 2 acts as removal: the cell is left
// with no building.
if ((building_  !=  null )) {
building_.Dispose();
}
building_  =  null;
if ((model.type_  ==  2)) {
return;
}
// The new Building receives this cell as its origin. Only non-dummy builds register it on the map
// through SetArea, so a dummy never occupies the map's area.
building_  =  new game.map.Building(this,modelID,0,dir,isBuild,0,exDir );
if (  !dummy  ) {
((game.map.Building)(building_)).SetArea(map_);
}
((game.map.Building)(building_)).lampColor_  =  lampColor;
}


public override bool  IsSlope (    ) {
if (  this.liftGround_ ) {
return false;
}
return (this.groundID_==1);
}

public bool  IsSlopeEdge (    ) {
if (  this.liftGround_ ) {
return false;
}
return ((this.groundID_==1)&&(this.groundFrame_!=-1));
}

/// <summary>
/// Indexed by groundFrame_, so slope-edge frames must lie in 0..11. Entries of -1 make
/// SearchSlopeDir report no direction for that frame.
/// </summary>
private static int [] SLOPE_DIR_TABLE  =  new int []{-1, -1, 2, 1, 1, 2, -1, -2, -1, -1, -1, -1};
public  static int [] SLOPE_DIR  =  new int []{1,2};
public  int  SearchSlopeDir (     ) { //MethodDecl
if (  !(  IsSlopeEdge()  ) ) { //IfStatement
return -1;
}
return  SLOPE_DIR_TABLE[ this.groundFrame_ ];
}

/// <summary>
/// A negative groundID_ means no ground. Otherwise floors are ground models whose type_ is 5.
/// </summary>
public bool  IsFloor (    ) {
if (  this.groundID_ <  0 ) {
return false;
}
return  (ChipExBase.apdat_.chipModelList_[this.groundID_].type_==5);
}

/// <summary>
/// Returns the floor's ground ID as the carpet, except for the empty floor model, which counts as
/// no carpet.
/// </summary>
public override int  GetCarpetID (    ) {
if (  !(  IsFloor()  ) ) { //IfStatement
return -1;
}
if (  this.groundID_  ==  data.ChipModel.EMPTY_FLOOR_ID ) { //IfStatement
return -1;
}
return this.groundID_;
}

public  data.ChipModel  GetGroundModel (     ) { //MethodDecl
if (  this.groundID_ <  0 ) {
return null;
}
return ChipExBase.apdat_.chipModelList_[this.groundID_];
}

public bool  IsBuildParent (    ) {
return ((this.building_!=null)&&(this.building_.parent_==this));
}

/// <summary>
/// Scans the building's areaChips_ grid row by row for this cell and returns [column, row] in a
/// shared scratch array. Returns null when there is no building or this cell is not in its grid.
/// </summary>
private static int [] GetAreaIndexTmp_  =  new int [ 2 ];
public  int [] GetBuildAreaIndex (     ) { //MethodDecl
if (  this.building_ ==  null ) {
return null;
}
GetAreaIndexTmp_[ 0 ]  =  -1;
GetAreaIndexTmp_[ 1 ]  =  -1;
for (int  i = 0; i <  this.building_.areaChips_.Length; i++ ) { //ForStatement
for (int  j = 0; j <  this.building_.areaChips_[i].Length; j++ ) { //ForStatement
if (  this.building_.areaChips_[i][j]  ==  this ) { //IfStatement
GetAreaIndexTmp_[ 0 ]  =  j;
GetAreaIndexTmp_[ 1 ]  =  i;
return  GetAreaIndexTmp_ ;
}
}
}
return null;
}

public override bool  IsNullModel (    ) {
return false;
}

/// <summary>
/// Outside hotel and piste cells, only the parent cell of a Building whose model type_ is 6 is
/// shown. On hotel or piste cells, a building parent or a wall is shown, and a bare piste is shown
/// only when it is not developed.
/// </summary>
public override bool  IsShow (    ) {
if (((baseType_!=game.map.MapChip.BASE_TYPE_HOTEL)&&(baseType_!=game.map.MapChip.BASE_TYPE_PISTE))) {
if ((((building_!=null)&&(building_.parent_==this))&&(building_ is  game.map.Building ))) {
var  p=  ((game.map.Building)building_);
if ((p.GetModel().type_==6)) {
return true;
}
}
return false;
}
if (((building_!=null)&&(building_.parent_==this))) {
return true;
}
if ((0  <=  this.wallFrame_)) {
return true;
}
return ((baseType_==game.map.MapChip.BASE_TYPE_PISTE)&&(develop_==null));
}

/// <summary>
/// Only hotel or piste cells with hideID_ -1 qualify. A Building is destructible when its model's
/// noBuild_ is nonzero, a lift node always is, and otherwise any non-empty floor is.
/// </summary>
public bool  IsDestruct ( bool replace=false) {
if ((((baseType_!=game.map.MapChip.BASE_TYPE_HOTEL)&&(baseType_!=game.map.MapChip.BASE_TYPE_PISTE))||(hideID_!=-1))) {
return false;
}
if (  building_  is  game.map.Building  ) {
data.ChipModel  model=  ((game.map.Building)building_).GetModel();
if ((model.noBuild_==0)) {
return false;
}
return true;
}
if (    building_  is  game.map.LiftSet.Node  ) {
return true;
}
return (IsFloor()&&(groundID_!=data.ChipModel.EMPTY_FLOOR_ID));
}

public  void  Destruct (     ) { //MethodDecl
if ((building_!=null)) {
building_.Dispose();
}
building_  =  null;
}

public  int  GetElevation (     ) { //MethodDecl
// Elevation is looked up by the projected y_, which depends only on ax_ + ay_, so every cell on
// such a diagonal shares one elevation.
return map_.GetElevation(y_);
}

public  String  GetElevationRankText (     ) { //MethodDecl
return map_.GetElevationRankText(y_);
}

public  int  GetElevationRank (     ) { //MethodDecl
return map_.GetElevationRank(y_);
}

public override void Draw( Graphics g ,int ofx  ,int ofy  ) {
}

/**
	 * 静的描画を行います。
	 *
	 * @param g Graphic
	 * @param ofsX オフセット
	 * @param ofsY オフセット
	 */
public override void  DrawOffScreen (Graphics g,int  ofsX,int  ofsY) { //MethodDecl
var  x  =  this.x_+ofsX;
var  y  =  this.y_+ofsY;
/* 地形 */
Seb  seb  =  null;
int  frame  =  0;
// Ground selection: a negative ID draws nothing and ID 0 or lifted ground uses model 0. ID 1 uses
// model 1 when flat, or model 2 with groundFrame_ as its frame on a slope edge. ID 6 uses model 6,
// floors draw directly, and other type_ 0 models use their own sprite; anything else draws
// nothing.
if (  this.groundID_  <  0 ) {
}
else if (  (  (  this.groundID_  ==  0 )  ||  this.liftGround_  )  ) { //ElseIfStatement
seb  =  ChipExBase.apdat_.chipModelList_[0].GetSeb(1);
}
else {
if (  this.groundID_  ==  1 ) { //IfStatement
if (  this.groundFrame_  ==  -1 ) { //IfStatement
seb  =  ChipExBase.apdat_.chipModelList_[1].GetSeb(1);
}
else {
seb  =  ChipExBase.apdat_.chipModelList_[2].GetSeb(1);
frame  =  this.groundFrame_;
}
}
else if (  this.groundID_  ==  6 ) { //ElseIfStatement
seb  =  ChipExBase.apdat_.chipModelList_[6].GetSeb(1);
frame  =  this.groundFrame_;
}
else if (  this.IsFloor()  ) { //ElseIfStatement
// Floors bypass DrawMapChip, so they are drawn from model.seb_ through the resource without the
// light-map corner colours.
var  model=  ChipExBase.apdat_.chipModelList_[this.groundID_];
var  m  =  model.GetResource();
m.DrawSeb(g,Convert.ToSingle(x),Convert.ToSingle(y),model.seb_,this.groundFrame_);
}
else if (  ChipExBase.apdat_.chipModelList_[this.groundID_].type_  ==  0 ) { //ElseIfStatement
seb  =  ChipExBase.apdat_.chipModelList_[this.groundID_].GetSeb(1);
frame  =  this.groundFrame_;
}
}
if (  (  seb  !=  null )  ) { //IfStatement
this.DrawMapChip(g,x,y,seb,frame,-1,null );
}
}

/**
	 * 静的描画を行います。
	 *
	 * @param g Graphic
	 * @param ofsX オフセット
	 * @param ofsY オフセット
	 */
public  void  DrawUnder (Graphics g,int  ofsX,int  ofsY) { //MethodDecl
var  x  =  this.x_+ofsX;
var  y  =  this.y_+ofsY;
// Only the parent cell draws, so a multi-cell building is drawn once.
if (  this.IsBuildParent()  ) { //IfStatement
var  seb  =  this.building_.GetSeb();
var  frame  =  this.building_.GetFrame();
// Flipped sprites are shifted 60 pixels right; GetBBox applies the same shift so hit boxes match.
var  ofx  =  !(seb.IsFlipHorizontal()) ? 0 : 60;
var  spr  =  seb.GetSprites(frame);
var  door_layer  =  -1;
var  is_hotel  =  (this.building_.GetModel().type_==6);
// The door layer is the first drawable layer whose next layer carries image index -99. If no such
// layer exists, nothing is drawn.
for (int  i = 0; i <  spr.Length; i++ ) { //ForStatement
var  seb_sprite  =  spr[i];
if (  seb_sprite[1]  <  0 ) { //IfStatement
continue;
}
if (  (  i  +  1  )  <  spr.Length ) { //IfStatement
if (  spr[i + 1][1]  ==  -99 ) { //IfStatement
door_layer  =  i;
break;
}
}
}
// While frmGame_.state_ is 7, the lift set held in liftEdit_ is not drawn here.
if (  ChipExBase.apdat_.frmGame_.state_  ==  7 ) { //IfStatement
if (  (  this.building_  is  game.map.LiftSet.Node )  ) { //IfStatement
var  edit_node  =  ((game.map.LiftSet.Node)this.building_);
if (  edit_node.liftSet_  ==  ChipExBase.apdat_.frmGame_.liftEdit_ ) { //IfStatement
return;
}
}
}
if (  (  this.building_  is  game.map.LiftSet.Node )  ) { //IfStatement
var  terminal_node  =  ((game.map.LiftSet.Node)this.building_);
// End nodes of a lift whose model type_ is 1 draw no door layer.
if (  (  terminal_node.IsTypeEnd()  &&  (  terminal_node.liftSet_.GetModel().type_  ==  1 )  )  ) { //IfStatement
return;
}
}
if (  door_layer  !=  -1 ) { //IfStatement
Image img  =  null;
// When the model type_ is 6, the door layer's image is replaced by an entrance image chosen from
// the layer's image index and the building. A negative ID keeps the sprite sheet's own image.
if (  is_hotel  ) { //IfStatement
var  imgID  =  data.ChipModel.GetEntranceImgID(spr[door_layer][1],(game.map.Building)(this.building_));
if (  0 <=  imgID  ) { //IfStatement
img  =  ChipExBase.apdat_.resEntrance_.img[imgID];
}
}
this.DrawMapChip(g,x+ofx,y,seb,frame,door_layer,img );
}
}
}

/**
	 * 1マスを描画します。
	 *
	 * @param g Graphic
	 * @param x X座標
	 * @param y Y座標
	 * @param seb スプライト
	 * @param layer 地形の階層(-1で指定は無)
	 * @param img 画像
	 */
public  void  DrawMapChip (Graphics g,int  x,int  y,Seb  seb ,int  frame,int  layer=-1,Image  img=null) { //MethodDecl
// Forwards to the static overload with this map's light map and cell indices, so the corners are
// lit for this cell.
MapChip.DrawMapChip( g, this.map_.lightMap_, this.ax_, this.ay_, x, y, seb, frame, layer, img );
}

/**
	 * 1マスを描画します。
	 *
	 * @param g Graphic
	 * @param x X座標
	 * @param y Y座標
	 * @param seb スプライト
	 * @param layer 地形の階層(-1で指定は無)
	 * @param img 画像
	 */
private static float [] DrawMapChip_vertices  =  new float [ 12 ];
/// <summary>
/// Scratch buffers reused by every draw: four vertices of x, y, z with z left at 0, four texture
/// coordinates, four corner colours, and indices forming the quad from triangles 0-1-2 and 0-2-3.
/// </summary>
private static float [] DrawMapChip_texCoords  =  new float [ 8 ];
private static int [] DrawMapChip_colors  =  new int [ 4 ];
private static int [] DrawMapChip_indicies  =  new int []{ 0, 1, 2, 0, 2, 3 };
/// <summary>
/// Neighbour offsets for corner lighting: corner i samples the cell at (ax + chips[i][0], ay +
/// chips[i][1]).
/// </summary>
private static int [][] DrawMapChip_chips  =  new int [][]{new int []{-1,0}, new int []{0,-1}, new int []{1,0}, new int []{0,1}, new int []{0,0}};
public  static void  DrawMapChip (Graphics g  ,UnityEngine.Color [][] lightMap  ,int ax  ,int ay  ,int x  ,int y  ,Seb  seb ,int  frame,int  layer=-1,Image  img=null) { //MethodDecl
// A layer of -1 draws every layer in order through recursive calls, which also drop img, so a
// substitute image applies only when a single layer is named.
if ((layer == -1)) {
for (int  i = 0; i <  seb.GetLayersNum(); i++ ) { //ForStatement
MapChip.DrawMapChip( g, lightMap, ax, ay, x, y, seb, frame, i );
}
return;
}
// Each sprite row is used as follows: [1] image index (negative skips the layer), [2] and [3]
// source position, [4] and [5] size, [6] and [7] offset from x and y, and [8] nonzero for a
// horizontal flip.
var  spr  =  seb.GetSprite(frame,layer);
if (  spr[1]  <  0 ) {
return;
}
var  vertices  =  DrawMapChip_vertices;
vertices[0] = Convert.ToSingle(x+spr[6]);
vertices[1] = Convert.ToSingle(y+spr[7]);
vertices[3] = Convert.ToSingle((x+spr[6])+spr[4]);
vertices[4] = Convert.ToSingle(y+spr[7]);
vertices[6] = Convert.ToSingle((x+spr[6])+spr[4]);
vertices[7] = Convert.ToSingle((y+spr[7])+spr[5]);
vertices[9] = Convert.ToSingle(x+spr[6]);
vertices[10] = Convert.ToSingle((y+spr[7])+spr[5]);
var  tex_coords  =  DrawMapChip_texCoords;
// Flipping swaps the left and right u coordinates of each corner pair, which mirrors the sprite
// without moving its quad.
if (  spr[8]  !=  0 ) {
tex_coords[2] = Convert.ToSingle(spr[2]);
tex_coords[3] = Convert.ToSingle(spr[3]);
tex_coords[0] = Convert.ToSingle(spr[2]+spr[4]);
tex_coords[1] = Convert.ToSingle(spr[3]);
tex_coords[6] = Convert.ToSingle(spr[2]+spr[4]);
tex_coords[7] = Convert.ToSingle(spr[3]+spr[5]);
tex_coords[4] = Convert.ToSingle(spr[2]);
tex_coords[5] = Convert.ToSingle(spr[3]+spr[5]);
}
else {
tex_coords[0] = Convert.ToSingle(spr[2]);
tex_coords[1] = Convert.ToSingle(spr[3]);
tex_coords[2] = Convert.ToSingle(spr[2]+spr[4]);
tex_coords[3] = Convert.ToSingle(spr[3]);
tex_coords[4] = Convert.ToSingle(spr[2]+spr[4]);
tex_coords[5] = Convert.ToSingle(spr[3]+spr[5]);
tex_coords[6] = Convert.ToSingle(spr[2]);
tex_coords[7] = Convert.ToSingle(spr[3]+spr[5]);
}
var  colors  =  DrawMapChip_colors;
var  indicies  =  DrawMapChip_indicies;
var  chips  =  DrawMapChip_chips;
// Each corner takes the light colour of one neighbour, but only when this cell's own red channel
// is above zero. A dark cell, or an off-map neighbour, keeps this cell's colour for that corner.
for (int  i = 0; i <  colors.Length; i++ ) { //ForStatement
var  color  =  lightMap[ay][ax];
if (  (  color.r  >  0f )  ) { //IfStatement
var  mcx  =  ax+chips[i][0];
var  mcy  =  ay+chips[i][1];
if (  (  0 <=  mcy  &&  mcy <  lightMap.Length  &&  0 <=  mcx  &&  mcx <  lightMap[mcy].Length )  ) { //IfStatement
color  =  lightMap[mcy][mcx];
}
}
colors[i] = Graphics.ColorToArgb(color);
}
// A supplied img replaces the sprite sheet image but keeps the same texture coordinates.
g.DrawPolygons(( img==null ? seb.GetManager().img[spr[1]] : img ),vertices,tex_coords,colors,indicies,null );
}

private static int [] headSizeTmp_ ;
/// <summary>
/// Fills the shared bboxTmp_ as [x, y, width, height] in map pixels and returns it, so the next
/// call on any cell overwrites the result.
/// </summary>
public override int []  GetBBox (     ) { //MethodDecl
var  dc  =  this.GetDevelopChip();
var  bboxTmp_=ChipExBase.bboxTmp_;
// A building's sprite rectangle takes priority, then a develop chip's seasonal sprite. Otherwise
// the default box is one chip wide and two high, starting one CHIP_H above y_.
if (  this.building_  !=  null ) { //IfStatement
var  seb  =  this.building_.GetSeb();
var  rect  =  seb.GetBoundingRect();
var  ofx  =  !(seb.IsFlipHorizontal()) ? 0 : 60;
bboxTmp_[ 0 ]  =  this.x_+rect[0]+ofx;
bboxTmp_[ 1 ]  =  this.y_+rect[1];
bboxTmp_[ 2 ]  =  rect[2];
bboxTmp_[ 3 ]  =  rect[3];
if (    building_  is  game.map.LiftSet.Node  ) {
var  ln  =  ((game.map.LiftSet.Node)building_);
if (  (  ln.type_  ==  1 )  ) { //IfStatement
if (  headSizeTmp_  ==  null ) {
var  headSize  =  ln.GetSeb().GetBoundingRect();
headSizeTmp_  =  new int [ headSize.Length ];
System.Array.Copy(headSize,headSizeTmp_,0);
}
// Type 1 lift nodes double the box around its centre. For a width of 40, x moves 20 left and the
// width becomes 80; the height changes the same way.
bboxTmp_[ 0 ]  -=  ( rect[2]/2 );
bboxTmp_[ 1 ]  -=  ( rect[3]/2 );
bboxTmp_[ 2 ]  +=  rect[2];
bboxTmp_[ 3 ]  +=  rect[3];
}
}
}
else if (  dc  !=  null ) { //ElseIfStatement
// A develop chip with a fixed frame uses that frame's rectangle, while frame -1 uses the whole
// sprite's rectangle.
if (  dc.frame_  !=  -1 ) { //IfStatement
var  devSeb  =  ChipExBase.apdat_.resSeason_.seb[dc.seb_];
var  rect  =  devSeb.GetBoundingRect(dc.frame_);
bboxTmp_[ 0 ]  =  this.x_+rect[0];
bboxTmp_[ 1 ]  =  this.y_+rect[1];
bboxTmp_[ 2 ]  =  rect[2];
bboxTmp_[ 3 ]  =  rect[3];
}
else {
var  devSeb  =  ChipExBase.apdat_.resSeason_.seb[dc.seb_];
var  rect  =  devSeb.GetBoundingRect();
bboxTmp_[ 0 ]  =  this.x_+rect[0];
bboxTmp_[ 1 ]  =  this.y_+rect[1];
bboxTmp_[ 2 ]  =  rect[2];
bboxTmp_[ 3 ]  =  rect[3];
}
}
else {
bboxTmp_[ 0 ]  =  this.x_;
bboxTmp_[ 1 ]  =  this.y_-game.map.Map.CHIP_H;
bboxTmp_[ 2 ]  =  game.map.Map.CHIP_W;
bboxTmp_[ 3 ]  =  game.map.Map.CHIP_H*2;
}
// Walls get a box at least 3 CHIP_H tall whose top is at least 1.5 CHIP_H above y_. If either
// limit is not met, both are reset; e.g. a CHIP_H of 20 gives a top of y_ - 30 and a height of 60.
if (  this.IsWall()  ) {
if (  (  (  this.y_  - (  game.map.Map.CHIP_H * 1.5f )  )  <  bboxTmp_[1]  )  ||  (  bboxTmp_[3]  <  (  game.map.Map.CHIP_H*2  * 1.5f  )  )  ) { //IfStatement
bboxTmp_[ 1 ]  =  ( int )(  this.y_ - (  game.map.Map.CHIP_H * 1.5f )  );
bboxTmp_[ 3 ]  =  ( int )(  game.map.Map.CHIP_H*2  * 1.5f );
}
}
return  bboxTmp_ ;
}

/// <summary>
/// Route tables for a type 0 lift node's 3 by 3 area, indexed [row][column][direction], where 0
/// blocks that direction. The reverse table is used when the node is reversed.
/// </summary>
private static sbyte [][][] LIFTS_NODE  =  new sbyte [][][]{new sbyte [][]{new sbyte []{ 0, 0, 0, 0 }, new sbyte []{ 0, 0, 0, 0 }, new sbyte []{ 0, 0, 0, 0 }}, new sbyte [][]{new sbyte []{ 0, 0, 0, 0 }, new sbyte []{ 0, 1, 0, 0 }, new sbyte []{ 0, 0, 1, 1 }}, new sbyte [][]{new sbyte []{ 0, 1, 1, 0 }, new sbyte []{ 0, 1, 0, 1 }, new sbyte []{ 1, 0, 0, 1 }}};
private static sbyte [][][] LIFTS_NODE_REVERSE  =  new sbyte [][][]{new sbyte [][]{new sbyte []{ 0, 0, 0, 0 }, new sbyte []{ 0, 0, 0, 0 }, new sbyte []{ 0, 1, 1, 0 }}, new sbyte [][]{new sbyte []{ 0, 0, 0, 0 }, new sbyte []{ 0, 0, 1, 0 }, new sbyte []{ 1, 0, 1, 0 }}, new sbyte [][]{new sbyte []{ 0, 0, 0, 0 }, new sbyte []{ 1, 1, 0, 0 }, new sbyte []{ 1, 0, 0, 1 }}};
/// <summary>
/// End-node tables indexed [row][column]. A 1 marks a cell that cannot be entered from another cell
/// or left, and steps inside the grid must land on a 0.
/// </summary>
private static sbyte [][] LIFT_END  =  new sbyte [][]{new sbyte []{ 0, 0, 0 }, new sbyte []{ 0, 1, 1 }, new sbyte []{ 0, 0, 1 }};
private static sbyte [][] LIFT_END_2  =  new sbyte [][]{new sbyte []{ 1, 0, 1 }, new sbyte []{ 1, 0, 1 }, new sbyte []{ 1, 1, 1 }};
/**
	 * ルートのコストを更新します。
	 */
public override void  UpdateNeighborRouteCost (game.map.MapBase map) { //MethodDecl
// An empty cost array means this cell takes no part in routing.
if (  (  neighborRouteCost_.Length  ==  0 )  ) { //IfStatement
return;
}
var  mcArray  =  (game.map.MapChip[][])map.GetMapChips();
for (int  dir = 0; dir <  ext.util.Lib.DIR_LIST.Length; dir++ ) { //ForStatement
// neighborRouteCost_[0] receives the plain step cost and [1] the weighted cost. -2 marks no
// neighbour (off the map or null) and -1 a neighbour that cannot be entered, so both slots are
// reset before every test.
var  nrc0=  this.neighborRouteCost_[0];
var  nrc1=  this.neighborRouteCost_[1];
nrc1[dir]  =  -2;
nrc0[dir]  =  -2;
var  chkX  =  this.ax_+ext.util.Lib.DIR_LIST[dir][0];
var  chkY  =  this.ay_+ext.util.Lib.DIR_LIST[dir][1];
if (  (  chkY  <  0  ||  mcArray.Length  <=  chkY  ||  chkX  <  0  ||  mcArray[chkY].Length  <=  chkX )  ) { //IfStatement
continue;
}
var  mcChk  =  mcArray[chkY][chkX];
if (  mcChk  ==  null ) {
continue;
}
nrc1[dir]  =  -1;
nrc0[dir]  =  -1;
// to is a cost multiplier starting at 1; the building and ground penalties below add to it.
var  to  =  1;
// Both cells need walkable base types, and this cell must allow leaving in dir, before the
// neighbour's own rules are checked.
if (  !this.IsWalkBaseType()  ||  !mcChk.IsWalkBaseType()  ) {
continue;
}
if (  !this.CheckThisObj( dir, mcChk, mcArray )  ) {
continue;
}
// Moving between two cells that both lie in develop areas is never allowed.
if (  this.GetDevelopArea()  !=  null  &&  mcChk.GetDevelopArea()  !=  null  ) {
continue;
}
// The neighbour's wall is tested on the side facing this cell, (dir + 2) % 4; e.g. moving in dir 1
// tests side 3.
if (  mcChk.IsWall()  ) { //IfStatement
var  wallFrame  =  mcChk.wallFrame_/2;
if (  (  MapChip.CheckWall( (dir + 2) % 4, wallFrame )  )  ) { //IfStatement
continue;
}
}
var  groundModel  =  mcChk.GetGroundModel();
if (    mcChk.building_  is  game.map.LiftSet.Node  ) {
var  ln  =  ((game.map.LiftSet.Node)mcChk.building_);
if (  ln.type_  ==  0 ) {
// Lift tables apply only when entering a different node, so moves within this cell's own node skip
// them. The opposite direction is used because the question is whether the neighbour accepts entry
// from this side.
if (  ln  !=  this.building_ ) {
var  route  =  !ln.IsReverse() ? LIFTS_NODE : LIFTS_NODE_REVERSE;
var  idx  =  mcChk.GetBuildAreaIndex();
var  cnList  =  route[idx[1]][idx[0]];
if (  cnList[(dir + 2) % 4]  ==  0 ) {
continue;
}
}
}
else if (  ln.type_  ==  2 ) {
if (  ln  !=  this.building_ ) {
var  idx  =  mcChk.GetBuildAreaIndex();
if (  LIFT_END[idx[1]][idx[0]]  !=  0 ) {
continue;
}
}
}
else if (  ln.type_  ==  3 ) {
if (  ln  !=  this.building_ ) {
var  idx  =  mcChk.GetBuildAreaIndex();
if (  LIFT_END_2[idx[1]][idx[0]]  !=  0 ) {
continue;
}
}
}
else if (  ln.type_  ==  1 ) {
// Type 1 lift nodes stay passable but add 40 to the multiplier.
to  =  to  +  40;
}
}
else if (    mcChk.building_  is  game.map.Building  ) {
var  building  =  ((game.map.Building)mcChk.building_);
var  model  =  building.GetModel();
// Entering a Building from outside it adds 100, unless its model type_ is 6.
if (  model.type_  !=  6  &&  this.building_  !=  building ) { //IfStatement
to  =  to  +  100;
}
if (  model.type_  ==  6 ) { //IfStatement
// For type_ 6 models, a move in dir 2 may only enter areaChips_[0][1] or [1][1], and leaving type
// 0 ground in dir 3 or 1 is blocked.
if (  dir  ==  2  &&  building.areaChips_[0][1]  !=  mcChk  &&  building.areaChips_[1][1]  !=  mcChk ) { //IfStatement
continue;
}
var  gm  =  this.GetGroundModel();
if (  gm  !=  null  &&  gm.type_  ==  0  &&  (  dir  ==  3  ||  dir  ==  1 )  ) { //IfStatement
continue;
}
}
else if (  model.type_  ==  8 ) { //ElseIfStatement
// For type 8 models, a move within the building is allowed only from the last column (dir 0 or 2)
// or the last row (dir 1 or 3). From outside, each direction may enter only one specific edge.
if (  building  ==  this.building_ ) { //IfStatement
var  onEdge  =  false;
if (  dir  ==  0  ||  dir  ==  2 ) {
for (int  s = 0; s <  building.height_; s++ ) {
if (  building.areaChips_[s][building.width_ - 1]  ==  this ) { //IfStatement
onEdge  =  true;
break;
}
}
}
else {
for (int  w = 0; w <  building.width_; w++ ) {
if (  building.areaChips_[building.height_ - 1][w]  ==  this ) { //IfStatement
onEdge  =  true;
break;
}
}
}
if (  !onEdge ) {
continue;
}
}
else {
var  onEdge  =  false;
if (  dir  ==  3  ) { //IfStatement
for (int  t = 0; t <  building.height_; t++ ) {
if (  building.areaChips_[t][building.width_ - 1]  ==  mcChk ) { //IfStatement
onEdge  =  true;
break;
}
}
}
else if (  dir  ==  0 ) { //ElseIfStatement
for (int  w = 0; w <  building.width_; w++ ) { //ForStatement
if (  building.areaChips_[building.height_ - 1][w]  ==  mcChk ) { //IfStatement
onEdge  =  true;
break;
}
}
}
else if (  dir  ==  2 ) { //ElseIfStatement
if (  building.areaChips_[0][building.width_ - 1]  ==  mcChk ) {
onEdge  =  true;
}
}
else if (  dir  ==  1  &&  building.areaChips_[building.height_ - 1][0]  ==  mcChk ) { //ElseIfStatement
onEdge  =  true;
}
if (  !onEdge ) {
continue;
}
}
}
else if (  model.type_  ==  4 ) { //ElseIfStatement
}
else if (  model.type_  ==  7 ) { //ElseIfStatement
if (  model.IsNoWayOk()  ) { //IfStatement
continue;
}
if (  this.building_  ==  building ) { //IfStatement
if (  building.GetModel().IsPool()  ) { //IfStatement
continue;
}
}
else {
var  arriveMap  =  building.GetArriveMap();
var  ix  =  0;
var  iy  =  0;
var  hit  =  false;
for (int  i = 0; i <  building.areaChips_.Length  &&  !hit; i++ ) {
for (int  j = 0; j <  building.areaChips_[i].Length; j++ ) {
if (  building.areaChips_[i][j]  ==  mcChk ) {
ix  =  j;
iy  =  i;
hit  =  true;
break;
}
}
}
var  bit  =  ext.util.Lib.DIR_BITS[(dir + 2) % ext.util.Lib.DIR_BITS.Length];
if (  (  arriveMap[iy][ix]  &  bit )  ==  0  ) { //IfStatement
continue;
}
}
to  =  to  +  100;
}
else {
// Any other building type blocks entry.
continue;
}
}
// A neighbour with a develop chip cannot be entered from a develop area.
if (  mcChk.GetDevelopChip()  !=  null  &&  this.GetDevelopArea()  !=  null  ) { //IfStatement
continue;
}
// Ground penalties: slopes and ground ID 107 add 3, an empty floor without a building adds 2, and
// type 0 ground adds 2. E.g. an empty slope gives to = 4, so nrc1 = 4 * ONE_STEP_COST.
if (  mcChk.IsSlope()  ||  (  107  ==  mcChk.groundID_ )  ) { //IfStatement
to  =  to  +  3;
}
else if (  mcChk.IsFloor()  &&  (  data.ChipModel.EMPTY_FLOOR_ID  ==  groundModel.id_ )  ) { //ElseIfStatement
if (  (  mcChk.building_  ==  null ) ) { //IfStatement
to  =  to  +  2;
}
}
else if (  (  groundModel  !=  null )  &&  (  groundModel.type_  ==  0 )  ) { //ElseIfStatement
to  =  to  +  2;
}
// Both costs are cast to short, so to * ONE_STEP_COST must fit in 16 bits.
nrc0[dir]  =  (short)map.ONE_STEP_COST;
nrc1[dir]  =  (short)(to * map.ONE_STEP_COST);
}
}

/// <summary>
/// Decides whether this cell's own contents let a walker leave in dir toward toMc; false blocks the
/// move. Cells with no occupant pass, as do lift nodes of any type not handled below.
/// </summary>
private bool  CheckThisObj (int  dir ,game.map.MapChip  toMc ,game.map.MapChip [][] mapchips) { //MethodDecl
if (  GetDevelopChip()  !=  null ) { //IfStatement
return false;
}
// A wall on this cell is tested on the side being left, not on the opposite side as for the
// neighbour.
if (  (  IsWall()  &&  CheckWall( dir, wallFrame_ / 2 )  )  ) { //IfStatement
return false;
}
if (  (  building_  is  game.map.LiftSet.Node )  ) { //IfStatement
var  node  =  ((game.map.LiftSet.Node)building_);
if (  node.type_  ==  0  ) {
var  route  =  (node.IsReverse()) ? LIFTS_NODE_REVERSE : LIFTS_NODE;
var  aryIdx  =  GetBuildAreaIndex();
var  cnList  =  route[aryIdx[1]][aryIdx[0]];
if (  cnList[dir]  ==  0  ) {
return false;
}
}
else {
// For end nodes, the current cell must be 0 in its table. A step that leaves the 3 by 3 grid is
// allowed, while a step inside it must land on a 0.
if (  (  node.type_  ==  2 ) ||(node.type_ == 3)) {
var  idx  =  GetBuildAreaIndex();
var  route  =  (node.type_  ==  2) ? LIFT_END : LIFT_END_2;
if (  route[idx[1]][idx[0]]  ==  1  ) { //IfStatement
return false;
}
var  tmpx  =  idx[0] + ext.util.Lib.DIR_LIST[dir][0];
var  tmpy  =  idx[1] + ext.util.Lib.DIR_LIST[dir][1];
if (   !(  ext.util.Lib.CheckLength( route, tmpx, tmpy )  )  ) { //IfStatement
return true;
}
return  route[tmpy][tmpx]  ==  0 ;
}
else {
if (  node.type_  ==  1 ) {
return true;
}
}
}
}
else if (    building_  is  game.map.Building  ) {
var  building  =  ((game.map.Building)building_);
var  model  =  building.GetModel();
if (  model.type_  ==  6 ) {
// Type 6: a move in dir 0 is allowed only from areaChips_[0][1] or [1][1], mirroring the dir 2
// entry rule in UpdateNeighborRouteCost.
if ((  (  (  dir  ==  0  )  &&  building.areaChips_[0][1]  !=  this )  &&  building.areaChips_[1][1]  !=  this )) { //IfStatement
return false;
}
var  gm  =  (toMc  ==  null) ? null : toMc.GetGroundModel();
if (  (  (  (null != gm)  && (gm.type_  ==  0 ) )  &&  ( (  dir  ==  3 )  ||  (  dir  ==  1  ) ) )  ) { //IfStatement
return false;
}
}
else {
// Type 8: dir 1 or 2 into a cell with no building is allowed. Otherwise the cell one step further
// along x (dir 0 or 2) or along y (dir 1 or 3) decides, and leaving is blocked while that cell
// belongs to the same building.
if (  model.type_  ==  8 ) {
if (  (  (  dir  ==  1 )  ||  (  dir  ==  2  )  ) ) { //IfStatement
if (  toMc.building_  ==  null ) {
return true;
}
}
var  x  =  ax_;
var  y  =  ay_;
if (  (  (  dir  ==  0  )  ||  (  dir  ==  2 ) )  ) {
x++;
}
else {
y++;
}
if (  (  ext.util.Lib.CheckLength(mapchips, x, y)  )  ) { //IfStatement
var  mc3  =  mapchips[y][x];
return (((mc3.building_  ==  building_)==false));
}
return true;
}
else {
if (  model.type_  ==  4 ) {
return true;
}
else {
// Type 7: a move within the same building is blocked only for pools. Leaving the building needs
// the arrival bit for dir at this cell's position in the arrive map.
if (  model.type_  ==  7 ) {
if (  model.IsNoWayOk()  ) {
return false;
}
if (  building_  ==  toMc.building_ ) {
if (  building_  is  game.map.Building ) { //IfStatement
var  tmpModel  =  ((game.map.Building)building_).GetModel();
if (  tmpModel.IsPool()  ) { //IfStatement
return false;
}
}
return true;
}
else {
var  x  =  0;
var  y  =  0;
var  hit  =  false;
var  arriveMap  =  building.GetArriveMap();
for (int  i = 0; i <  building.areaChips_.Length  &&  !hit; i++ ) { //ForStatement
for (int  j = 0; j <  building.areaChips_[i].Length; j++ ) { //ForStatement
if (  building.areaChips_[i][j]  ==  this ) { //IfStatement
x  =  j;
y  =  i;
hit  =  true;
break;
}
}
}
var  bit  =  ext.util.Lib.DIR_BITS[dir];
return  (  arriveMap[y][x]  &  bit )  !=  0 ;
}
}
// Models of any other type block leaving.
return false;
}
}
}
}
return true;
}

/**
	 * 移動できる壁方向について検査し
	 * 移動できない壁方向の場合はtrueを返す
	 *
	 * @return
	 */
private static bool  CheckWall (int  dir ,int  frame) { //MethodDecl
// True when frame blocks dir: frame equals dir, dir + 4, or (dir + 1) % 4 + 4. E.g. dir 0 is
// blocked by frames 0, 4 and 5, and dir 3 by frames 3, 7 and 4.
var  result  =  (frame  ==  dir)  ||  (frame  ==  ( dir + 1 ) % 4  +  4 )  ||  (  frame  ==  ( dir  +  4 )  );
return result;
}

/// <summary>
/// Every base type except NONE and SUMMIT is walkable.
/// </summary>
private bool  IsWalkBaseType (     ) { //MethodDecl
if (  (  (  (  (  (  (  this.baseType_  ==  game.map.MapChip.BASE_TYPE_SIDE_WALK )  ||  (  this.baseType_  ==  game.map.MapChip.BASE_TYPE_HOTEL )  )  ||  (  this.baseType_  ==  game.map.MapChip.BASE_TYPE_PISTE )  )  ||  (  this.baseType_  ==  game.map.MapChip.BASE_TYPE_CROSS_WALK )  )  ||  (  this.baseType_  ==  game.map.MapChip.BASE_TYPE_ROADWAY )  )  ||  (  this.baseType_  ==  game.map.MapChip.BASE_TYPE_ALWAYS_HARVEST )  )  ) { //IfStatement
return true;
}
return false;
}

/// <summary>
/// True only for a hotel cell whose hideID_ is -1 and which has no develop data.
/// </summary>
public bool  CheckBuildFloor (     ) {
if (  baseType_  !=  game.map.MapChip.BASE_TYPE_HOTEL  ) { //IfStatement
return false;
}
if (  hideID_  !=  -1 ) { //IfStatement
return false;
}
return develop_  ==  null ;
}

}
}
