/*
 * Holds one actor's name, cluster name, attribute list and role list. Attributes stay unique by
 * name and roles stay unique by exact string, but only when they are added through addAttribute
 * and addRole.
 */
using System;
using System.Collections.Generic;

namespace PMisuseAn
{
    [Serializable]
    public class Actor
    {
        private string name_;
        private string clusterName_;
        private List<Attribute> attributes_;
        private List<String> roles_;

        public Actor()
        {
            attributes_ = new List<Attribute>();
            roles_ = new List<String>();
        }
        public String clusterName
        {
            get { return clusterName_; }
            set { clusterName_ = value; }
        }
        public String name
        {
            get { return name_; }
            set { name_ = value; }
        }
        /// <summary>
        /// Returns the live list, so items added through it skip the name check in addAttribute.
        /// </summary>
        public List<Attribute> attributes
        {
            get { return attributes_; }
        }
        public void addAttribute(Attribute att)
        {
            Boolean flag=false;
            // A linear scan by name. If an attribute with the same name is already present, the
            // new one is dropped, so the first one added wins.
            foreach (Attribute temp in attributes_)
            {
                if (temp.name.Equals(att.name))
                {
                    flag=true;
                    break;
                }
            }
            if(!flag){
                attributes_.Add(att);
            }
        }
        /// <summary>
        /// Keeps the caller's list itself, so later changes by the caller show up here, and a null
        /// list makes the add and remove methods throw.
        /// </summary>
        public void setAttributes(List<Attribute> attributes)
        {
            this.attributes_ = attributes;
        }
        public List<String> roles
        {
            get { return roles_; }
        }
        public void addRole(String role)
        {
            Boolean flag = false;
            foreach (String temp in roles_)
            {
                if (temp.Equals(role))
                {
                    flag = true;
                    break;
                }
            }
            if (!flag)
            {
                roles_.Add(role);
            }
        }
        public void removeRole(String role)
        {
            foreach (String temp in roles_)
            {
                if (temp.Equals(role))
                {
                    // The break right after Remove ends the foreach before it would move on over a
                    // changed list, and only the first equal role is removed.
                    roles_.Remove(temp);
                    break;
                }
            }
        }
        public void setRoles(List<String> roles)
        {
            this.roles_ = roles;
        }
    }
}
