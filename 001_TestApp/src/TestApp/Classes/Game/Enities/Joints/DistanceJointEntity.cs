/*
 * Two-ended joint marker: a pair of these entities is linked through child in both directions, and
 * a joint is built only once both ends sit on bodies. Each end records its body in joint_body when
 * repositioned. The end placed second sees its partner's body and creates a distance joint between
 * them, or a prismatic one for PrismaticJointEntity. Both ends share the resulting Joint reference
 * and switch between red and green textures together. Saving writes the partner's id, and loading
 * restores the two-way link.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Core.Classes.Platform;
using Core.Classes.Game.Enities;
using Box2D.XNA;
using System.Xml.Linq;
using System.Globalization;
using Core.Classes.Game.Overlays;

namespace TestApp.Classes.Game.Enities.Joints
{
	public class DistanceJointEntity : JointEntity
	{
		public DistanceJointEntity child;

		public Body joint_body;

		public bool root = true;

		public DistanceJointEntity() : base()
		{
			texture = GameRoot.textures["editor/joint_red_point2"];
		}

		public override void init()
		{
			base.init();
		}

		public override void update()
		{
			base.update();
		}

		public override string getName()
		{
			return "Distance\nJoint";
		}

		public override void save(System.Xml.Linq.XElement entity_element)
		{
			base.save(entity_element);

			if (child != null)
			{
				XElement child_element = new XElement("child");
				child_element.SetAttributeValue("id", child.id);
				entity_element.Add(child_element);
			}
		}

		public override void afterLoad(List<Entity> entities, XElement xml_entity)
		{
			base.afterLoad(entities, xml_entity);

			XElement child_element = xml_entity.Element("child");
			if (child_element != null)
			{
				// The id is used as an index into entities, so saved ids must match each entity's
				// position in that list.
				int child_id = int.Parse(child_element.Attribute("id").Value, CultureInfo.InvariantCulture);
				child = (DistanceJointEntity)entities[child_id];
				((DistanceJointEntity)entities[child_id]).child = this;
				child.root = false;
				root = true;
			}
		}

		protected override JointDef getJointType(Body found_body)
		{
			joint_body = found_body;
			// A joint is made only when the partner already has a body and it differs from this
			// one; otherwise null comes back and setJoint creates nothing.
			if (child != null && child.joint_body != null && child.joint_body != joint_body)
			{
				if (this is PrismaticJointEntity)
				{
					PrismaticJointDef joints = new PrismaticJointDef();
					joints.Initialize(joint_body, child.joint_body, joint_body.GetWorldCenter(), new Vector2(1, 0));
					
					// Translation along the x axis is limited to between -5 and 2.5 meters from
					// where the bodies started.
					joints.lowerTranslation = -5f;
					joints.upperTranslation = 2.5f;
					joints.enableLimit = true;
					
					
					joints.motorSpeed = 0;
					joints.enableMotor = false;
					
					return joints;
				}
				else
				{
					DistanceJointDef joint = new DistanceJointDef();
					joint.Initialize(joint_body, child.joint_body, body.Position, child.body.Position);
					joint.collideConnected = true;
					return joint;
 				}
			}

			return null;
		}

		protected override void removeJoint()
		{
			base.removeJoint();
			if (child != null)
			{
				// The base call already destroyed the shared joint, so the partner's reference is
				// cleared to keep it from destroying the joint a second time.
				child.joint = null;
			}

			texture = GameRoot.textures["editor/joint_red_point2"];
			asset.asset = texture.name;
			asset.render_object.texture = texture;

			if (child != null)
			{
				child.texture = GameRoot.textures["editor/joint_red_point2"];
				child.asset.asset = texture.name;
				child.asset.render_object.texture = texture;
			}
		}

		public override void remove()
		{
			removeJoint();
			base.remove();
		}


		protected override void setJoint(JointDef joint_def)
		{
			base.setJoint(joint_def);

			if (child != null)
			{
				child.joint = joint;
			}

			if (joint_def != null)
			{
				texture = GameRoot.textures["editor/joint_green_point2"];
				asset.asset = texture.name;
				asset.render_object.texture = texture;

				if (child != null)
				{
					child.texture = GameRoot.textures["editor/joint_green_point2"];
					child.asset.asset = texture.name;
					child.asset.render_object.texture = texture;
				}
			}
		}

		public override void SetEditMode(Overlay overlay, bool editing)
		{
			base.SetEditMode(overlay, editing);
			if (!editing)
			{
				overlay.RemoveAsset(this.asset);
				if (child != null)
				{
					overlay.RemoveAsset(this.child.asset);
				}
			}
			else
			{
				if (!overlay.assets.Contains(this.asset))
				{
					overlay.AddAsset(this.asset);
				}
				if (child != null)
				{
					if (!overlay.assets.Contains(this.child.asset))
					{
						overlay.AddAsset(this.child.asset);
					}
				}
			}
		}
	}
}
